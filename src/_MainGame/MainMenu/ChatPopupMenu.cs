/*
 * Fills the battle chat popup's buttons with localized options and sends the index of the clicked
 * option to the battle manager.
 */
using I2.Loc;
using UnityEngine;

public class ChatPopupMenu : PopupMenu
{
    public BattleManager manager;

    public ClickButtonNavigation[] chatButtons;

    public void SetupChatOptions(string[] chatMessageKeys)
    {
        for (int i =0; i< chatButtons.Length; i++)
        {
            // Each label comes from a term numbered by the button's position, so button 2 reads
            // Battle/Chat/Option2.
            chatButtons[i].buttonText.text = LocalizationManager.GetTermTranslation("Battle/Chat/Option" + i);
        }
    }

    /// <summary>
    /// Each ClickChatN handler passes index N-1, which matches the label order set above.
    /// </summary>
    public void ClickChat1()
    {
        manager.DisplayChatMessage(0, true, false);
    }
    public void ClickChat2()
    {
        manager.DisplayChatMessage(1, true, false);
    }
    public void ClickChat3()
    {
        manager.DisplayChatMessage(2, true, false);
    }
    public void ClickChat4()
    {
        manager.DisplayChatMessage(3, true, false);
    }
    public void ClickChat5()
    {
        manager.DisplayChatMessage(4, true, false);
    }
    public void ClickChat6()
    {
        manager.DisplayChatMessage(5, true, false);
    }
}
