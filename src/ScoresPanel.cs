/*
 * Shows one level's saved time, gems and deaths, picked by the Switcher's index, loading all stats
 * once in Start and redrawing whenever the panel is enabled again.
 */
using UnityEngine;
using TMPro;

public class ScoresPanel : MonoBehaviour
{
    [SerializeField]
    Switcher switcher;

    LevelStatsData[] stats;

    [SerializeField]
    TextMeshProUGUI timeText;
    [SerializeField]
    TextMeshProUGUI gemText;
    [SerializeField]
    TextMeshProUGUI deathText;


    void OnEnable()
    {
        switcher.SetIndex(0);
        // On first activation OnEnable runs before Start, so stats is still null and drawing is
        // left to Start.
        if (stats != null) ChangeDisplayStats();
    }

    void Start()
    {
        stats = new LevelStatsData[4];
        stats = StoredValues.GetAllStats();
        switcher.SetIndex(0);

        ChangeDisplayStats();
    }

    public void ChangeDisplayStats()
    {
        int currentIndex = switcher.GetIndex();

        // Under one hour shows m:ss, so 5 minutes 7 seconds reads 5:07; otherwise h:mm:ss such as
        // 1:05:07.
        if(stats[currentIndex].hours < 1)
        {
            timeText.text = stats[currentIndex].minutes.ToString() + ":" + stats[currentIndex].seconds.ToString().PadLeft(2, '0');
        }
        else
        {
            timeText.text = stats[currentIndex].hours.ToString() + ":" + stats[currentIndex].minutes.ToString().PadLeft(2, '0') + ":" + stats[currentIndex].seconds.ToString().PadLeft(2, '0');
        }

        gemText.text = stats[currentIndex].gems.ToString() + "/" + stats[currentIndex].totalLevelGems.ToString();
        deathText.text = "x" + stats[currentIndex].deaths.ToString();
    }
}
