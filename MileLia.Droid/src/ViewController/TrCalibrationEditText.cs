/*
 * Deletes a misplaced decimal separator from an EditText as the user types. OnTextChanged passes
 * the text to validateCommaDecimal, which flags a repeated separator or one at the start. The
 * typed character is then removed, and the text is written back while this watcher is detached.
 * Finally the caret goes to the end, and a 9-character cap and a 2-decimal-digit filter are
 * installed.
 */
using System;
using System.Linq;
using System.Numerics;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace MileLia.Droid.ViewController
{
    public class TrCalibrationEditText : Java.Lang.Object, Android.Text.ITextWatcher
    {
        EditText edittext;

        public TrCalibrationEditText(EditText edittext)
        {
            this.edittext = edittext;
        }

        #region TextWatcher Implementation
        public void AfterTextChanged(IEditable s)
        {
        }
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            var EnableTextWatcher = EditToolSettingsActivity.TextWatcherIsEnabled;

            if (s.Length() > 0)
            {

                // Removing the listener keeps the Text assignment below from re-entering this
                // method.
                edittext.RemoveTextChangedListener(this);
                string criteria = edittext.Text;
                // Drops the character just typed, which is the separator. For example, "1.2."
                // becomes "1.2" and "." becomes "".
                if (validateCommaDecimal(criteria))
                    criteria = criteria.Remove(count > 0 ? start + count - 1 : criteria.Length - 1, 1);

                edittext.Text = criteria;
                edittext.AddTextChangedListener(this);

            }

            edittext.SetSelection(edittext.Text.Length);

            // The filters are reset on each change and constrain only later input.
            edittext.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter(9),
                new DecimalDigitsInputFilter(2)});



        }
        #endregion

        /// <summary>
        /// Dots are checked only if no comma is present. Returns true for "1.2." (first 1, last 3)
        /// and for ".5", and false for "1.5".
        /// </summary>
        private bool validateCommaDecimal(string str)
        {
            if (str.Contains(','))
            {
                if (str.LastIndexOf(',') > str.IndexOf(',') || str.IndexOf(',') == 0)
                    return true;
            }
            else if (str.Contains('.'))
            {
                if (str.LastIndexOf('.') > str.IndexOf('.') || str.IndexOf('.') == 0)
                    return true;
            }
            return false;
        }
    }
}
