/*
 * Callback contracts that custom alert dialogs use to report the user's choice: OK carries the
 * dialog's identifier, plus the selected index or entered passcode where relevant; only
 * IAlertModifyDialogListener also passes that identifier on cancel.
 */
namespace MileLia.Droid.CustomDialogs
{
    public interface IAlertDialogListener
    {
        void OnOk(AlertDialogIdentifiers dialogEnum);
            
        void OnCancel();
    }
    public interface IRadioGroupAlertDialogListener
    {
        void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex);
            
        void OnCancel();
    }
    public interface IAlertModifyDialogListener
    {
        void OnOk(AlertDialogIdentifiers dialogEnum);

        void OnCancel(AlertDialogIdentifiers dialogEnum);
    }
    public interface IPasscodeAlertDialogListener
    {
        void OnOk(AlertDialogIdentifiers dialogEnum, string passcode);
            
        void OnCancel();
    
    }
}
