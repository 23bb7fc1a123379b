#pragma warning disable 1591

namespace MileLia.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public static void UpdateIdValues()
		{
            global::AndroidHUD.Resource.Attribute.ahBarColor = global::MileLia.Droid.Resource.Attribute.ahBarColor;
            global::AndroidHUD.Resource.Attribute.ahBarLength = global::MileLia.Droid.Resource.Attribute.ahBarLength;
            global::AndroidHUD.Resource.Attribute.ahBarWidth = global::MileLia.Droid.Resource.Attribute.ahBarWidth;
            global::AndroidHUD.Resource.Attribute.ahCircleColor = global::MileLia.Droid.Resource.Attribute.ahCircleColor;
            global::AndroidHUD.Resource.Attribute.ahDelayMillis = global::MileLia.Droid.Resource.Attribute.ahDelayMillis;
            global::AndroidHUD.Resource.Attribute.ahRadius = global::MileLia.Droid.Resource.Attribute.ahRadius;
            global::AndroidHUD.Resource.Attribute.ahRimColor = global::MileLia.Droid.Resource.Attribute.ahRimColor;
            global::AndroidHUD.Resource.Attribute.ahRimWidth = global::MileLia.Droid.Resource.Attribute.ahRimWidth;
            global::AndroidHUD.Resource.Attribute.ahSpinSpeed = global::MileLia.Droid.Resource.Attribute.ahSpinSpeed;
            global::AndroidHUD.Resource.Attribute.ahText = global::MileLia.Droid.Resource.Attribute.ahText;
            global::AndroidHUD.Resource.Attribute.ahTextColor = global::MileLia.Droid.Resource.Attribute.ahTextColor;
            global::AndroidHUD.Resource.Attribute.ahTextSize = global::MileLia.Droid.Resource.Attribute.ahTextSize;
            global::AndroidHUD.Resource.Drawable.ic_errorstatus = global::MileLia.Droid.Resource.Drawable.ic_errorstatus;
            global::AndroidHUD.Resource.Drawable.ic_successstatus = global::MileLia.Droid.Resource.Drawable.ic_successstatus;
            global::AndroidHUD.Resource.Drawable.roundedbg = global::MileLia.Droid.Resource.Drawable.roundedbg;
            global::AndroidHUD.Resource.Drawable.roundedbgdark = global::MileLia.Droid.Resource.Drawable.roundedbgdark;
            global::AndroidHUD.Resource.Id.loadingImage = global::MileLia.Droid.Resource.Id.loadingImage;
            global::AndroidHUD.Resource.Id.loadingProgressBar = global::MileLia.Droid.Resource.Id.loadingProgressBar;
            global::AndroidHUD.Resource.Id.loadingProgressWheel = global::MileLia.Droid.Resource.Id.loadingProgressWheel;
            global::AndroidHUD.Resource.Id.textViewStatus = global::MileLia.Droid.Resource.Id.textViewStatus;
            global::AndroidHUD.Resource.Layout.loading = global::MileLia.Droid.Resource.Layout.loading;
            global::AndroidHUD.Resource.Layout.loadingimage = global::MileLia.Droid.Resource.Layout.loadingimage;
            global::AndroidHUD.Resource.Layout.loadingprogress = global::MileLia.Droid.Resource.Layout.loadingprogress;
            global::AndroidHUD.Resource.String.library_name = global::MileLia.Droid.Resource.String.library_name;
            global::AndroidHUD.Resource.Styleable.ProgressWheel = global::MileLia.Droid.Resource.Styleable.ProgressWheel;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahBarColor = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahBarColor;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahBarLength = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahBarLength;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahBarWidth = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahBarWidth;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahCircleColor = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahCircleColor;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahDelayMillis = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahDelayMillis;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahRadius = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahRadius;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahRimColor = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahRimColor;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahRimWidth = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahRimWidth;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahSpinSpeed = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahSpinSpeed;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahText = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahText;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahTextColor = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahTextColor;
            global::AndroidHUD.Resource.Styleable.ProgressWheel_ahTextSize = global::MileLia.Droid.Resource.Styleable.ProgressWheel_ahTextSize;
            global::Hoho.Android.UsbSerial.Resource.String.ApplicationName = global::MileLia.Droid.Resource.String.ApplicationName;
            global::Hoho.Android.UsbSerial.Resource.String.Hello = global::MileLia.Droid.Resource.String.Hello;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.collapsedHeight = global::MileLia.Droid.Resource.Attribute.collapsedHeight;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.dragView = global::MileLia.Droid.Resource.Attribute.dragView;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fadeColor = global::MileLia.Droid.Resource.Attribute.fadeColor;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.flingVelocity = global::MileLia.Droid.Resource.Attribute.flingVelocity;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.font = global::MileLia.Droid.Resource.Attribute.font;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontProviderAuthority = global::MileLia.Droid.Resource.Attribute.fontProviderAuthority;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontProviderCerts = global::MileLia.Droid.Resource.Attribute.fontProviderCerts;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontProviderFetchStrategy = global::MileLia.Droid.Resource.Attribute.fontProviderFetchStrategy;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontProviderFetchTimeout = global::MileLia.Droid.Resource.Attribute.fontProviderFetchTimeout;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontProviderPackage = global::MileLia.Droid.Resource.Attribute.fontProviderPackage;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontProviderQuery = global::MileLia.Droid.Resource.Attribute.fontProviderQuery;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontStyle = global::MileLia.Droid.Resource.Attribute.fontStyle;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.fontWeight = global::MileLia.Droid.Resource.Attribute.fontWeight;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.overlay = global::MileLia.Droid.Resource.Attribute.overlay;
            global::Cheesebaron.SlidingUpPanel.Resource.Attribute.shadowHeight = global::MileLia.Droid.Resource.Attribute.shadowHeight;
            global::Cheesebaron.SlidingUpPanel.Resource.Boolean.abc_action_bar_embed_tabs = global::MileLia.Droid.Resource.Boolean.abc_action_bar_embed_tabs;
            global::Cheesebaron.SlidingUpPanel.Resource.Color.notification_action_color_filter = global::MileLia.Droid.Resource.Color.notification_action_color_filter;
            global::Cheesebaron.SlidingUpPanel.Resource.Color.notification_icon_bg_color = global::MileLia.Droid.Resource.Color.notification_icon_bg_color;
            global::Cheesebaron.SlidingUpPanel.Resource.Color.notification_material_background_media_default_color = global::MileLia.Droid.Resource.Color.notification_material_background_media_default_color;
            global::Cheesebaron.SlidingUpPanel.Resource.Color.primary_text_default_material_dark = global::MileLia.Droid.Resource.Color.primary_text_default_material_dark;
            global::Cheesebaron.SlidingUpPanel.Resource.Color.ripple_material_light = global::MileLia.Droid.Resource.Color.ripple_material_light;
            global::Cheesebaron.SlidingUpPanel.Resource.Color.secondary_text_default_material_dark = global::MileLia.Droid.Resource.Color.secondary_text_default_material_dark;
            global::Cheesebaron.SlidingUpPanel.Resource.Color.secondary_text_default_material_light = global::MileLia.Droid.Resource.Color.secondary_text_default_material_light;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.compat_button_inset_horizontal_material = global::MileLia.Droid.Resource.Dimension.compat_button_inset_horizontal_material;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.compat_button_inset_vertical_material = global::MileLia.Droid.Resource.Dimension.compat_button_inset_vertical_material;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.compat_button_padding_horizontal_material = global::MileLia.Droid.Resource.Dimension.compat_button_padding_horizontal_material;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.compat_button_padding_vertical_material = global::MileLia.Droid.Resource.Dimension.compat_button_padding_vertical_material;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.compat_control_corner_material = global::MileLia.Droid.Resource.Dimension.compat_control_corner_material;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_action_icon_size = global::MileLia.Droid.Resource.Dimension.notification_action_icon_size;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_action_text_size = global::MileLia.Droid.Resource.Dimension.notification_action_text_size;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_big_circle_margin = global::MileLia.Droid.Resource.Dimension.notification_big_circle_margin;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_content_margin_start = global::MileLia.Droid.Resource.Dimension.notification_content_margin_start;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_large_icon_height = global::MileLia.Droid.Resource.Dimension.notification_large_icon_height;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_large_icon_width = global::MileLia.Droid.Resource.Dimension.notification_large_icon_width;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_main_column_padding_top = global::MileLia.Droid.Resource.Dimension.notification_main_column_padding_top;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_media_narrow_margin = global::MileLia.Droid.Resource.Dimension.notification_media_narrow_margin;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_right_icon_size = global::MileLia.Droid.Resource.Dimension.notification_right_icon_size;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_right_side_padding_top = global::MileLia.Droid.Resource.Dimension.notification_right_side_padding_top;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_small_icon_background_padding = global::MileLia.Droid.Resource.Dimension.notification_small_icon_background_padding;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_small_icon_size_as_large = global::MileLia.Droid.Resource.Dimension.notification_small_icon_size_as_large;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_subtext_size = global::MileLia.Droid.Resource.Dimension.notification_subtext_size;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_top_pad = global::MileLia.Droid.Resource.Dimension.notification_top_pad;
            global::Cheesebaron.SlidingUpPanel.Resource.Dimension.notification_top_pad_large_text = global::MileLia.Droid.Resource.Dimension.notification_top_pad_large_text;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.above_shadow = global::MileLia.Droid.Resource.Drawable.above_shadow;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_action_background = global::MileLia.Droid.Resource.Drawable.notification_action_background;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_bg = global::MileLia.Droid.Resource.Drawable.notification_bg;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_bg_low = global::MileLia.Droid.Resource.Drawable.notification_bg_low;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_bg_low_normal = global::MileLia.Droid.Resource.Drawable.notification_bg_low_normal;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_bg_low_pressed = global::MileLia.Droid.Resource.Drawable.notification_bg_low_pressed;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_bg_normal = global::MileLia.Droid.Resource.Drawable.notification_bg_normal;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_bg_normal_pressed = global::MileLia.Droid.Resource.Drawable.notification_bg_normal_pressed;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_icon_background = global::MileLia.Droid.Resource.Drawable.notification_icon_background;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_template_icon_bg = global::MileLia.Droid.Resource.Drawable.notification_template_icon_bg;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_template_icon_low_bg = global::MileLia.Droid.Resource.Drawable.notification_template_icon_low_bg;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notification_tile_bg = global::MileLia.Droid.Resource.Drawable.notification_tile_bg;
            global::Cheesebaron.SlidingUpPanel.Resource.Drawable.notify_panel_notification_icon_bg = global::MileLia.Droid.Resource.Drawable.notify_panel_notification_icon_bg;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.action0 = global::MileLia.Droid.Resource.Id.action0;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.action_container = global::MileLia.Droid.Resource.Id.action_container;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.action_divider = global::MileLia.Droid.Resource.Id.action_divider;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.action_image = global::MileLia.Droid.Resource.Id.action_image;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.action_text = global::MileLia.Droid.Resource.Id.action_text;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.actions = global::MileLia.Droid.Resource.Id.actions;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.async = global::MileLia.Droid.Resource.Id.async;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.blocking = global::MileLia.Droid.Resource.Id.blocking;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.cancel_action = global::MileLia.Droid.Resource.Id.cancel_action;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.chronometer = global::MileLia.Droid.Resource.Id.chronometer;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.end_padder = global::MileLia.Droid.Resource.Id.end_padder;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.forever = global::MileLia.Droid.Resource.Id.forever;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.icon = global::MileLia.Droid.Resource.Id.icon;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.icon_group = global::MileLia.Droid.Resource.Id.icon_group;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.info = global::MileLia.Droid.Resource.Id.info;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.italic = global::MileLia.Droid.Resource.Id.italic;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.line1 = global::MileLia.Droid.Resource.Id.line1;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.line3 = global::MileLia.Droid.Resource.Id.line3;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.media_actions = global::MileLia.Droid.Resource.Id.media_actions;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.normal = global::MileLia.Droid.Resource.Id.normal;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.notification_background = global::MileLia.Droid.Resource.Id.notification_background;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.notification_main_column = global::MileLia.Droid.Resource.Id.notification_main_column;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.notification_main_column_container = global::MileLia.Droid.Resource.Id.notification_main_column_container;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.right_icon = global::MileLia.Droid.Resource.Id.right_icon;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.right_side = global::MileLia.Droid.Resource.Id.right_side;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.status_bar_latest_event_content = global::MileLia.Droid.Resource.Id.status_bar_latest_event_content;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.text = global::MileLia.Droid.Resource.Id.text;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.text2 = global::MileLia.Droid.Resource.Id.text2;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.time = global::MileLia.Droid.Resource.Id.time;
            global::Cheesebaron.SlidingUpPanel.Resource.Id.title = global::MileLia.Droid.Resource.Id.title;
            global::Cheesebaron.SlidingUpPanel.Resource.Integer.cancel_button_image_alpha = global::MileLia.Droid.Resource.Integer.cancel_button_image_alpha;
            global::Cheesebaron.SlidingUpPanel.Resource.Integer.status_bar_notification_info_maxnum = global::MileLia.Droid.Resource.Integer.status_bar_notification_info_maxnum;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_action = global::MileLia.Droid.Resource.Layout.notification_action;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_action_tombstone = global::MileLia.Droid.Resource.Layout.notification_action_tombstone;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_media_action = global::MileLia.Droid.Resource.Layout.notification_media_action;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_media_cancel_action = global::MileLia.Droid.Resource.Layout.notification_media_cancel_action;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_big_media = global::MileLia.Droid.Resource.Layout.notification_template_big_media;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_big_media_custom = global::MileLia.Droid.Resource.Layout.notification_template_big_media_custom;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_big_media_narrow = global::MileLia.Droid.Resource.Layout.notification_template_big_media_narrow;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_big_media_narrow_custom = global::MileLia.Droid.Resource.Layout.notification_template_big_media_narrow_custom;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_custom_big = global::MileLia.Droid.Resource.Layout.notification_template_custom_big;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_icon_group = global::MileLia.Droid.Resource.Layout.notification_template_icon_group;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_lines_media = global::MileLia.Droid.Resource.Layout.notification_template_lines_media;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_media = global::MileLia.Droid.Resource.Layout.notification_template_media;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_media_custom = global::MileLia.Droid.Resource.Layout.notification_template_media_custom;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_part_chronometer = global::MileLia.Droid.Resource.Layout.notification_template_part_chronometer;
            global::Cheesebaron.SlidingUpPanel.Resource.Layout.notification_template_part_time = global::MileLia.Droid.Resource.Layout.notification_template_part_time;
            global::Cheesebaron.SlidingUpPanel.Resource.String.status_bar_notification_info_overflow = global::MileLia.Droid.Resource.String.status_bar_notification_info_overflow;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Info = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Info;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Info_Media = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Info_Media;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Line2 = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Line2;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Line2_Media = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Line2_Media;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Media = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Media;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Time = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Time;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Time_Media = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Time_Media;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Title = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Title;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.TextAppearance_Compat_Notification_Title_Media = global::MileLia.Droid.Resource.Style.TextAppearance_Compat_Notification_Title_Media;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.Widget_Compat_NotificationActionContainer = global::MileLia.Droid.Resource.Style.Widget_Compat_NotificationActionContainer;
            global::Cheesebaron.SlidingUpPanel.Resource.Style.Widget_Compat_NotificationActionText = global::MileLia.Droid.Resource.Style.Widget_Compat_NotificationActionText;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamily = global::MileLia.Droid.Resource.Styleable.FontFamily;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamily_fontProviderAuthority = global::MileLia.Droid.Resource.Styleable.FontFamily_fontProviderAuthority;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamily_fontProviderCerts = global::MileLia.Droid.Resource.Styleable.FontFamily_fontProviderCerts;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamily_fontProviderFetchStrategy = global::MileLia.Droid.Resource.Styleable.FontFamily_fontProviderFetchStrategy;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamily_fontProviderFetchTimeout = global::MileLia.Droid.Resource.Styleable.FontFamily_fontProviderFetchTimeout;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamily_fontProviderPackage = global::MileLia.Droid.Resource.Styleable.FontFamily_fontProviderPackage;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamily_fontProviderQuery = global::MileLia.Droid.Resource.Styleable.FontFamily_fontProviderQuery;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamilyFont = global::MileLia.Droid.Resource.Styleable.FontFamilyFont;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamilyFont_font = global::MileLia.Droid.Resource.Styleable.FontFamilyFont_font;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamilyFont_fontStyle = global::MileLia.Droid.Resource.Styleable.FontFamilyFont_fontStyle;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.FontFamilyFont_fontWeight = global::MileLia.Droid.Resource.Styleable.FontFamilyFont_fontWeight;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.SlidingUpPanelLayout = global::MileLia.Droid.Resource.Styleable.SlidingUpPanelLayout;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.SlidingUpPanelLayout_collapsedHeight = global::MileLia.Droid.Resource.Styleable.SlidingUpPanelLayout_collapsedHeight;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.SlidingUpPanelLayout_dragView = global::MileLia.Droid.Resource.Styleable.SlidingUpPanelLayout_dragView;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.SlidingUpPanelLayout_fadeColor = global::MileLia.Droid.Resource.Styleable.SlidingUpPanelLayout_fadeColor;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.SlidingUpPanelLayout_flingVelocity = global::MileLia.Droid.Resource.Styleable.SlidingUpPanelLayout_flingVelocity;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.SlidingUpPanelLayout_overlay = global::MileLia.Droid.Resource.Styleable.SlidingUpPanelLayout_overlay;
            global::Cheesebaron.SlidingUpPanel.Resource.Styleable.SlidingUpPanelLayout_shadowHeight = global::MileLia.Droid.Resource.Styleable.SlidingUpPanelLayout_shadowHeight;
		}
		
		public partial class Animation
		{
			
			// aapt resource value: 0x7f040000
			public const int abc_fade_in = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_fade_out = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int abc_grow_fade_in_from_bottom = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int abc_popup_enter = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int abc_popup_exit = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int abc_shrink_fade_out_from_bottom = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int abc_slide_in_bottom = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int abc_slide_in_top = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int abc_slide_out_bottom = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int abc_slide_out_top = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int design_bottom_sheet_slide_in = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int design_bottom_sheet_slide_out = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int design_snackbar_in = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int design_snackbar_out = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int tooltip_enter = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int tooltip_exit = 2130968591;
			
			static Animation()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation()
			{
			}
		}
		
		public partial class Animator
		{
			
			// aapt resource value: 0x7f050000
			public const int design_appbar_state_list_animator = 2131034112;
			
			static Animator()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animator()
			{
			}
		}
	}
}
#pragma warning restore 1591
