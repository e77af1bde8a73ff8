/*
 * Exports card texts as semicolon-separated rows into a folder under the user's Documents folder,
 * named from today's date. Start creates the folder and runs SaveCardFiles, which opens one UTF-8
 * writer and passes it in turn to the name, description, flavour and ability coroutines. Each of
 * these appends its rows and finishes before the next begins, and the writer stays open until the
 * last one ends. Every row waits 0.05 seconds, so the export is spread over many frames. The
 * quest, event and tip coroutines each build their own file the same way under a
 * Key;Type;Desc;English;Spanish header, and the chat-message coroutine writes hero rows to a
 * writer it is given.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

public class GetCardTexts : MonoBehaviour
{
    /// <summary>
    /// Card sets to export; every section walks each set's cardLibrary, set by set, in list order.
    /// </summary>
    public List<CardsCollection> cardCollections;
    public List<QuestCollection> questCollections;
    public List<TutorialTip> tipCollection;

    string screenshotsPath;

    void Start()
    {
        // Two-digit year, month and day; it names both the folder and each file, so a second run
        // on the same day reuses the folder, because CreateDirectory does nothing for an existing
        // folder, and overwrites the files.
        var timeNow = DateTime.Now.ToString("yy-MM-dd");

        string myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        screenshotsPath = myDocumentsPath + "/" + timeNow + " Drakendor Card Texts";
        Directory.CreateDirectory(screenshotsPath);

        StartCoroutine(SaveCardFiles(screenshotsPath, timeNow));
    }

    IEnumerator SaveCardFiles(string fileLocation, string timeNow)
    {
        string fileName = fileLocation + "/CardsTexts-" + timeNow + ".txt";

        // Opening with FileMode.Create and closing at once leaves an empty file and truncates any
        // earlier export of the same name, so the appending writer below starts from nothing.
        FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write);
        fs.Close();
        // Create a StreamWriter object  
        StreamWriter sw = new StreamWriter(fileName, true, Encoding.UTF8);

        // The outer coroutine yields on each nested one, so the sections are written strictly in
        // this order, and the blank line after each separates them in the file.
        yield return StartCoroutine(SaveCardName(sw, fileLocation, timeNow));
        sw.Write("\n");
        yield return StartCoroutine(SaveCardDesc(sw, fileLocation, timeNow));
        sw.Write("\n");
        yield return StartCoroutine(SaveCardFlavour(sw, fileLocation, timeNow));
        sw.Write("\n");
        yield return StartCoroutine(SaveCardActiveAbilities(sw, fileLocation, timeNow));
        sw.Write("\n");

        yield return null;

        // Close flushes the writer's buffer, so the file on disk may look incomplete until every
        // section has finished.
        sw.Close();
    }

    IEnumerator SaveCardName(StreamWriter sw, string fileLocation, string timeNow)
    {
        // Rows have the form id;text;text with the same text in both columns; a card with id 7
        // named Fang gives "7;Fang;Fang".
        for (int collection = 0; collection < cardCollections.Count; collection++)
        {
            for (int i = 0; i < cardCollections[collection].cardLibrary.Count; i++)
            {
                // With one 0.05-second wait per row, 200 cards take about 10 seconds for this
                // section alone.
                yield return new WaitForSeconds(0.05f);
                string newLine = cardCollections[collection].cardLibrary[i].uniqueId + ";" + cardCollections[collection].cardLibrary[i].cardName + ";" + cardCollections[collection].cardLibrary[i].cardName;
                sw.Write(newLine + "\n");
            }
        }

        Debug.Log("Finished SaveCardName");
    }

    IEnumerator SaveCardDesc(StreamWriter sw, string fileLocation, string timeNow)
    {

        for (int collection = 0; collection < cardCollections.Count; collection++)
        {
            for (int i = 0; i < cardCollections[collection].cardLibrary.Count; i++)
            {
                yield return new WaitForSeconds(0.05f);
                string newLine = cardCollections[collection].cardLibrary[i].uniqueId + ";" + cardCollections[collection].cardLibrary[i].cardDesc + ";" + cardCollections[collection].cardLibrary[i].cardDesc;
                sw.Write(newLine + "\n");
            }
        }

        Debug.Log("Finished SaveCardDesc");
    }

    IEnumerator SaveCardFlavour(StreamWriter sw, string fileLocation, string timeNow)
    {

        for (int collection = 0; collection < cardCollections.Count; collection++)
        {
            for (int i = 0; i < cardCollections[collection].cardLibrary.Count; i++)
            {
                yield return new WaitForSeconds(0.05f);
                // An empty or missing flavour text is replaced by a placeholder, and the third
                // column holds the card name rather than the text.
                string flavor = string.IsNullOrEmpty(cardCollections[collection].cardLibrary[i].flavorText) ? "Flavor text coming soon" : cardCollections[collection].cardLibrary[i].flavorText;
                string newLine = cardCollections[collection].cardLibrary[i].uniqueId + ";" + flavor + ";" + cardCollections[collection].cardLibrary[i].cardName;
                sw.Write(newLine + "\n");
            }
        }

        Debug.Log("Finished SaveCardFlavour");
    }

    
    IEnumerator SaveCardActiveAbilities(StreamWriter sw, string fileLocation, string timeNow)
    {

        for (int collection = 0; collection < cardCollections.Count; collection++)
        {
            for (int i = 0; i < cardCollections[collection].cardLibrary.Count; i++)
            {
                // Only cards flagged with an active ability are read; each of their abilities j
                // gives keys ending in id and index, so ability 0 of card 7 gives keys ending
                // "7-0".
                if (cardCollections[collection].cardLibrary[i].hasActiveAbility)
                {
                    for (int j = 0; j < cardCollections[collection].cardLibrary[i].activeAbilities.Count; j++)
                    {
                        string newLine;
                        // The name row is left out when the ability has no name, but the
                        // description row below is written even when its text is empty.
                        if (!string.IsNullOrEmpty(cardCollections[collection].cardLibrary[i].activeAbilities[j].abilityName))
                        {
                            yield return new WaitForSeconds(0.05f);
                            newLine = "/Ability_Name" + cardCollections[collection].cardLibrary[i].uniqueId + "-" + j + ";" + cardCollections[collection].cardLibrary[i].activeAbilities[j].abilityName + ";" + cardCollections[collection].cardLibrary[i].activeAbilities[j].abilityName;
                            sw.Write(newLine + "\n");
                        }
                        yield return new WaitForSeconds(0.05f);
                        newLine = "Ability_Desc" + cardCollections[collection].cardLibrary[i].uniqueId + "-" + j + ";" + cardCollections[collection].cardLibrary[i].activeAbilities[j].abilityDesc + ";" + cardCollections[collection].cardLibrary[i].activeAbilities[j].abilityDesc;
                        sw.Write(newLine + "\n");
                    }
                }
            }
        }

        Debug.Log("Finished SaveCardActiveAbilities");
    }

    /// <summary>
    /// Writes only hero cards: one forfeit row, then one row per chat message, each with five
    /// columns key;Text;description;text;text, where the description names the card, the message
    /// index and the set's object name.
    /// </summary>
    IEnumerator SaveChatMessages(StreamWriter sw, string fileLocation, string timeNow)
    {

        for (int collection = 0; collection < cardCollections.Count; collection++)
        {
            for (int i = 0; i < cardCollections[collection].cardLibrary.Count; i++)
            {
                if (cardCollections[collection].cardLibrary[i].cardType == CardTypeOptions.hero)
                {
                    yield return new WaitForSeconds(0.05f);
                    string newLine = "Chat_Messages/" + cardCollections[collection].cardLibrary[i].uniqueId + "-Forfeit" + ";Text;" + cardCollections[collection].cardLibrary[i].cardName + ", forfeit chat, " + cardCollections[collection].name + ";" + cardCollections[collection].cardLibrary[i].forfeitChatMessage + ";" + cardCollections[collection].cardLibrary[i].forfeitChatMessage;
                    sw.Write(newLine + "\n");

                    for (int j = 0; j < cardCollections[collection].cardLibrary[i].chatMessages.Length; j++)
                    {
                        yield return new WaitForSeconds(0.05f);
                        newLine = "Chat_Messages/" + cardCollections[collection].cardLibrary[i].uniqueId + "-Chat" + j + ";Text;" + cardCollections[collection].cardLibrary[i].cardName + " " + j + ", " + cardCollections[collection].name + ";" + cardCollections[collection].cardLibrary[i].chatMessages[j] + ";" + cardCollections[collection].cardLibrary[i].chatMessages[j];
                        sw.Write(newLine + "\n");
                    }
                }
            }
        }
        Debug.Log("Finished SaveChatMessages");
    }

    IEnumerator SaveQuestFiles(string fileLocation, string timeNow)
    {
        string fileName = fileLocation + "/Quests-" + timeNow + ".txt";

        FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write);
        fs.Close();
        // Create a StreamWriter object  
        StreamWriter sw = new StreamWriter(fileName, true, Encoding.UTF8);

        // Header naming the five columns that every quest row below fills.
        string firstLine = "Key;Type;Desc;English;Spanish";
        sw.Write(firstLine + "\n");

        yield return StartCoroutine(SaveQuestDesc(sw, fileLocation, timeNow));

        yield return null;

        sw.Close();
    }

    IEnumerator SaveQuestDesc(StreamWriter sw, string fileLocation, string timeNow)
    {
        for (int collection = 0; collection < questCollections.Count; collection++)
        {
            for (int i = 0; i < questCollections[collection].questCollection.Count; i++)
            {
                yield return new WaitForSeconds(0.05f);
                // No quest text is read: the Desc column takes the quest's name and both language
                // columns get a fixed placeholder.
                string newLine = "Quest_Description/" + questCollections[collection].questCollection[i].uniqueId + ";Text;"
                    + questCollections[collection].questCollection[i].name + ";Coming soon;Coming soon";
                sw.Write(newLine + "\n");
            }
        }

        Debug.Log("Finished SaveQuestDesc");
    }

    IEnumerator SaveEventFiles(string fileLocation, string timeNow)
    {
        string fileName = fileLocation + "/Events-" + timeNow + ".txt";

        FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write);
        fs.Close();
        // Create a StreamWriter object  
        StreamWriter sw = new StreamWriter(fileName, true, Encoding.UTF8);

        // Only the header is written, so this file has no data rows.
        string firstLine = "Key;Type;Desc;English;Spanish";
        sw.Write(firstLine + "\n");

        yield return null;

        sw.Close();
    }

    IEnumerator SaveTipFiles(string fileLocation, string timeNow)
    {
        string fileName = fileLocation + "/Tips-" + timeNow + ".txt";

        FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write);
        fs.Close();
        // Create a StreamWriter object  
        StreamWriter sw = new StreamWriter(fileName, true, Encoding.UTF8);

        string firstLine = "Key;Type;Desc;English;Spanish";
        sw.Write(firstLine + "\n");

        yield return StartCoroutine(SaveTipDesc(sw, fileLocation, timeNow));

        yield return null;

        sw.Close();
    }

    IEnumerator SaveTipDesc(StreamWriter sw, string fileLocation, string timeNow)
    {
        // One row per tip in list order, keyed by its id, with the tip text in both language
        // columns.
        for (int i = 0; i < tipCollection.Count; i++)
        {
            yield return new WaitForSeconds(0.05f);
            string newLine = "Tips/" + tipCollection[i].uniqueId + ";Text;"
                + tipCollection[i].name + ";" + tipCollection[i].tipText + ";" + tipCollection[i].tipText;
            sw.Write(newLine + "\n");
        }

        Debug.Log("Finished SaveTipDesc");
    }
}
