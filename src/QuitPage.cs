/*
 * Popup page whose actions quit the application or close the active popup.
 */
using UnityEngine;

public class QuitPage : ModalPage
{
    public void QuitApplication()
    {
        Debug.Log("Closing aplication");
        
        Application.Quit();
    }

    public void Cancel()
    {
        PopupManager.CloseActivePopup();
    }
    
}
