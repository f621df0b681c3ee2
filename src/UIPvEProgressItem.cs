/*
 * Holds references for one PvE progress entry (texts, reward images, map and boss icons, progress
 * bar and markers), with no behaviour of its own.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIPvEProgressItem : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI progress;
    public TextMeshProUGUI unlock;
    public Image[] rewardIcon;
    public Image[] rewardBg;
    public Image mapIcon;
    public Image boss;
    public Image imgProgress;
    public GameObject goProgress;
    public GameObject goLocked;
    public RectTransform[] rtReward;
    public GameObject fxNewParticle;

    public GameObject fxProgress;
    public GameObject[] goCollected;
    public GameObject chapterCleared;
}
