/*
 * Each time the popup is enabled, it sets localization terms for its button and message: a
 * try-again prompt if the player has an online account, otherwise a prompt to register.
 */
using I2.Loc;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class OfflinePopup : PopupMenu
{
    [SerializeField] private Localize buttonLocalizeComponent;
    [SerializeField] private Localize contentLabelLocalizeComponent;

    private void OnEnable()
    {
        if (PlayerDataManager.singletonManager.hasOnlineAccount)
        {
            buttonLocalizeComponent.SetTerm("MainMenu/General/TryNow");
            contentLabelLocalizeComponent.SetTerm("MainMenu/General/NotOnlineMsg");
        }
        else
        {
            buttonLocalizeComponent.SetTerm("MainMenu/General/RegisterNow");
            contentLabelLocalizeComponent.SetTerm("MainMenu/General/NotRegisteredMsg");

        }
    }
}
