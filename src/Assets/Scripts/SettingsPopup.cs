/*
 * A two-tab popup that switches between a settings group and an inbox. Each time the inbox tab is
 * opened, the fixed pool of message elements is refilled from the player's inbox news. Clicking a
 * message passes it to the menu manager to show. On Start the popup opens on the settings tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsPopup : PopupMenu
{
    public GameMenuManager manager;
    public GameObject SettingsGroup;
    public GameObject InboxGroup;
    public ClickButtonNavigation settingsTab;
    public ClickButtonNavigation inboxTab;
    public List<InboxMessageElement> inboxMessageElements;

    void Start()
    {
        // Because ClickSettingsTab plays the tab sound, opening the popup plays it once.
        ClickSettingsTab();
    }

    public void ClickSettingsTab()
    {
        settingsTab.pressedState = true;
        inboxTab.pressedState = false;

        SettingsGroup.SetActive(true);
        InboxGroup.SetActive(false);
        manager.PlayTabSound();
    }

    public void ClickInboxTab()
    {
        settingsTab.pressedState = false;
        inboxTab.pressedState = true;
        
        // The inbox is rebuilt every time the tab is selected, so it reflects the current news
        // list.
        InitializeInbox();

        SettingsGroup.SetActive(false);

        InboxGroup.SetActive(true);
        manager.PlayTabSound();
    }

    public void ClickedMessage(NewsPieceData newsData)
    {
        manager.PlayTabSound();
        manager.ShowNewsFromInbox(newsData);
    }

    public void InitializeInbox()
    {
        // Two cursors are used: i walks the display elements, and newsDataIndex walks the news,
        // moving ahead separately to skip entries.
        var inboxList = manager.playerData.GetInboxNews();

        int newsDataIndex = 0;

        Debug.Log("Initialize Inbox with " + inboxList.Count + " news");

        for (int i = 0; i < inboxMessageElements.Count; i++)
        {
            Debug.Log("i = " + i + "; newsDataIndex " + newsDataIndex);
            // News with an empty localized message takes up no element. With news [A, empty, B]
            // and two elements, the elements show A and B.
            while (inboxList.Count > newsDataIndex && string.IsNullOrEmpty(inboxList[newsDataIndex].GetLocalizedMessage()))
            {
                newsDataIndex++;//Skip this one since it doesn't have a proper message
                Debug.Log("increase newsDataIndex to " + newsDataIndex);
            }

            // Elements left over after the news runs out are hidden.
            if (inboxList.Count > newsDataIndex)
            {
                inboxMessageElements[i].Initialize(inboxList[newsDataIndex]);
                inboxMessageElements[i].gameObject.SetActive(true);
                newsDataIndex++;
            }
            else
            {
                inboxMessageElements[i].gameObject.SetActive(false);
            }
        }
    }
}
