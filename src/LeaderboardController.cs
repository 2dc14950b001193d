/*
 * Fetches the top-players list from the server and fills a scroll content object with one row per
 * player. Getdata creates a CoroutineWorker for the request and picks the all-time or the daily
 * handler. Both requests use the same URL and the response carries both lists, so the type only
 * decides which list is shown. Each handler parses the JSON, clears the rows under
 * ContentLeaderboard and clones the itemdetails template once per entry.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

/// <summary>
/// JsonUtility fills these classes by field name, so each field must match the server's JSON key
/// exactly.
/// </summary>
[System.Serializable]
public class Dailydata
{
    public string userId;
    public string matchWin;
    public string user_name;
}

[System.Serializable]
public class Overalldata
{
    public string userId;
    public string matchWin;
    public string user_name;
}

[System.Serializable]
public class playerwins
{
    public bool status;
    public string statusCode;
    public List<Dailydata> dailydata;
    public List<Overalldata> overalldata;
}

/// <summary>
/// Holds the three text fields of one leaderboard row, and the row template carries this component.
/// </summary>
public class leaderboardref : MonoBehaviour
{
    public TextMeshProUGUI index;
    public TextMeshProUGUI name;
    public TextMeshProUGUI totalwins;
}

public class LeaderboardController : MonoBehaviour
{
    string AllTime_Url = "topplayers";


    public GameObject itemdetails;
    playerwins jsdata;
    public delegate void ShowLeaderboard();
    public static event ShowLeaderboard OnShowLeaderBoard;


    private void Awake()
    {
        // Prefixing here means the full URL is ready before any button calls a fetch.
        AllTime_Url = Config.Statics.baseURL + AllTime_Url;
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
    }

    public void ShowLeaderboardScreen()
    {
        Utils.ShowScreen("leaderBoard game");
        Utils.PlaySound("ButtonClick");
        GetAlltimeData();

    }
    public void GetAlltimeData()
    {
        Getdata(AllTime_Url,"AllTime");
    }
    public void dailytimeData()
    {
        Getdata(AllTime_Url,"daily");
    }

    void Getdata(string url,string type)
    {
        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        if (type == "AllTime")
            worker.OnCoroutineCompleted += ProcessAllTimeLeaderboardAPI;
        else
            worker.OnCoroutineCompleted += ProcessDailyLeaderboardAPI;

        worker.OnCoroutineError += ErrorProcessingLeaderboardAPI;
        // The worker shows the loading indicator and destroys itself after either event fires.
        worker.StartProcessingAPI(url, null, true);
    }

    void ErrorProcessingLeaderboardAPI(object data)
    {
        Utils.CreateMessageBox(true, data.ToString());
    }

    void ProcessAllTimeLeaderboardAPI(object data)
    {
        jsdata = JsonUtility.FromJson<playerwins>(data.ToString());
        print(data.ToString()+ ",, \n\r"+ jsdata.dailydata.Count+"  "+jsdata.overalldata.Count);

        DestroyOldData();
        if (jsdata.overalldata.Count > 0)
        {
            for (int i = 0; i < jsdata.overalldata.Count; i++)
            {
                print("Alltime");
                // The template's own texts are written first and then copied by Instantiate, so
                // each clone keeps the values of its entry, and the template is left holding the
                // last entry's values. Example: three entries give rows numbered 1, 2 and 3.
                itemdetails.transform.GetComponent<leaderboardref>().index.text = (i + 1).ToString();
                itemdetails.transform.GetComponent<leaderboardref>().name.text = jsdata.overalldata[i].user_name;
                itemdetails.transform.GetComponent<leaderboardref>().totalwins.text = jsdata.overalldata[i].matchWin;

                GameObject itemdetail = Instantiate(itemdetails, this.transform.localPosition, Quaternion.identity);
                // Passing false keeps the clone's local layout under the content parent instead of
                // preserving its world position.
                itemdetail.transform.SetParent(GameObject.Find("ContentLeaderboard").transform, false);
            }
        }

    }

    void ProcessDailyLeaderboardAPI(object data)
    {
        jsdata = JsonUtility.FromJson<playerwins>(data.ToString());
        print(jsdata.dailydata.Count + "  " + jsdata.overalldata.Count);
        DestroyOldData();
        if (jsdata.dailydata.Count > 0)
        {
            print("dailytimeData");
            for (int i = 0; i < jsdata.dailydata.Count; i++)
            {
                itemdetails.transform.GetComponent<leaderboardref>().index.text = (i + 1).ToString();
                itemdetails.transform.GetComponent<leaderboardref>().name.text = jsdata.dailydata[i].user_name;
                itemdetails.transform.GetComponent<leaderboardref>().totalwins.text = jsdata.dailydata[i].matchWin;

                GameObject itemdetail = Instantiate(itemdetails, this.transform.localPosition, Quaternion.identity);
                itemdetail.transform.SetParent(GameObject.Find("ContentLeaderboard").transform, false);
            }
        }
    }

    void DestroyOldData()
    {
        GameObject myContent = GameObject.Find("ContentLeaderboard").transform.gameObject;
        // Destroy is deferred to the end of the frame, so childCount stays the same during this
        // loop and every old row is removed.
        for (int i = 0; i < myContent.transform.childCount; i++)
        {
            Destroy(myContent.transform.GetChild(i).gameObject);
        }
    }
}
