using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class DownloadObbExample : MonoBehaviour
{
    private string mainPath;
    private string expPath;
    private string logtxt;

    private string nextScene = "Intro";

    void Start()
    {
        Debug.Log("$$$$$$$  Starting Fun Fungus Cards game $$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$");
        if (Application.platform != RuntimePlatform.Android)
        {
            Debug.Log("Platform is not Android; ignoring DownloadObbExample");
            SceneManager.LoadScene(nextScene);
            return;
        }

        DisableSystemUI.DisableNavUI();
        SceneManager.LoadScene(nextScene);
    }

    protected IEnumerator loadLevel(bool localFile)
    {
        string uri = string.Empty;

        if (localFile)
        {
            uri = "file://" + mainPath;
        }
        else
        {
            // Polls every 0.5 s and keeps waiting for as long as the path stays null.
            do
            {
                yield return new WaitForSeconds(0.5f);
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                Debug.Log("waiting mainPath " + mainPath);
            } while (mainPath == null);

            uri = mainPath;
        }

        Debug.Log("downloading " + uri);
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
        yield return www;

        Debug.Log("Finished downloading!");
        // On error the message is logged and the current scene stays loaded.
        if (www.error != null)
        {
            Debug.Log("wwww error " + www.error);
        }
        else
        {

            Debug.Log("Loading next scene");
            SceneManager.LoadScene(nextScene);
        }
    }
}
