/*
 * Keeps the progress list for the current game type in a JSON file under persistentDataPath: an
 * open flag, best time and best score for each level. Init loads the file or creates it, and locks
 * the buttons of levels that are not open. PlaygroundController edits the list through Instance
 * and mlit after a level and then calls MySaveLevelData.
 */
using System.Collections.Generic;
using System.IO;
using Json = LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SCSelectLvl : BaseController
{
    /// <summary>
    /// This is a value type, so LevelProgress hands out copies; edits go through mlit and a
    /// RemoveAt and Insert pair.
    /// </summary>
    public struct MyLevelInfo
    {
        public int isopened;
        public int besttime;
        public int bestscore;
    }

    public static SCSelectLvl Instance;
    public AudioSource SCSSource;
    public AudioClip SCSAClip;
    public GameObject[] LevelGroup;
    public GameObject[] LevelLock;
    public int LastOpenLevel;
    public MyLevelInfo mlit;
    //путь
    string PathSeparator = "/";
    string CurrentFilePath;
    string ProgressFileName = "LevelInfoGT";
    string json_ext = ".json";

    public List<MyLevelInfo> LevelProgress;

    void Awake()
    {
        Instance = this;
    }

    private string GetProgressFilePath()
    {
        // The name includes PlaygroundController.Instance.MyTypeGame, so each game type has its
        // own file, and that instance must exist before Init runs.
        return Application.persistentDataPath + PathSeparator + ProgressFileName + PlaygroundController.Instance.MyTypeGame + json_ext;
    }

    private bool MyLoadLevelData()
    {
        if (File.Exists(CurrentFilePath))
        {
            string jsonString;

            try
            {
                jsonString = File.ReadAllText(CurrentFilePath);
            }
            catch (IOException e)
            {
                // An error occurred while reading from the file, log it and return false
                Debug.Log("Reading file " + CurrentFilePath + " failed.\n" + e.ToString());
                // A failed read returns before AllLvlToStart, so the buttons keep their current
                // state.
                return false;
            }
            // An empty file leaves the empty list made in Init, so no level gets unlocked.
            if (jsonString.Length!=0)
                LevelProgress = Json.JsonMapper.ToObject<List<MyLevelInfo>>(jsonString);
        }       
        else
        {
            // When there is no file yet, it creates 15 entries with only the first one open and
            // saves them at once.
            MyLevelInfo mtmp = new MyLevelInfo();
            for (int i = 0; i < 15; i++)
            {
                if (i == 0)
                    mtmp.isopened = 1;
                else
                    mtmp.isopened = 0;
                mtmp.besttime = 0;
                mtmp.bestscore = 0;
                LevelProgress.Add(mtmp);
            }
            MySaveLevelData();
        }
        AllLvlToStart();
        return true;
    }

    public bool MySaveLevelData()
    {
        // We try to write all the text in the destination and process any possible exceptions if that path doesn't exist
        try
        {
            File.WriteAllText(CurrentFilePath, Json.JsonMapper.ToJson(LevelProgress));
        }
        catch (IOException e)
        {
            // An error occurred while writing to the file, so we return false
            Debug.Log("Writing file " + CurrentFilePath + " failed.\n" + e.ToString());
            return false;
        }
        return true;
    }

    /// <summary>
    /// LastOpenLevel ends as the 1-based number of the last open entry. LevelGroup and LevelLock
    /// need one element for each entry.
    /// </summary>
    private void AllLvlToStart()
    {
        for (int i = 0; i < LevelProgress.Count; i++)
        {
            if (LevelProgress[i].isopened != 0)
            {
                LastOpenLevel = i + 1;
                LevelGroup[i].GetComponent<Collider2D>().enabled = true;
                LevelLock[i].SetActive(false);
            }
            else
            {
                LevelGroup[i].GetComponent<Collider2D>().enabled = false;
                LevelLock[i].SetActive(true);
            }
        }
    }

    public override void Init()
    {
        LevelProgress = new List<MyLevelInfo>();
        CurrentFilePath = GetProgressFilePath();
        ManagerGoogle.Instance.HideSmallBanner();
        AudioController.PlayStream(SCSSource, SCSAClip, true);
        MyLoadLevelData();
    }

    public override void Release()
    {

    }



    public override void Process()
    {

    }
}
