/*
 * Drives a star progress bar toward a chest worth MAX_POINT stars. ReloadStar sets the count, text
 * and fill directly, while AddStar tweens the fill and then calls ReloadStar. At MAX_POINT or more
 * stars the bar, counter and collect icon are hidden and the animated chest icon is shown; below
 * that the reverse. OnGachaPressed uses whether the counter text is visible to choose between
 * opening the progress popup and opening the chest.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UITopStar : SceneSingleton<UITopStar>
{
    private const int MAX_POINT = 10;

    [Header("[ Collect]")]
    public Transform tfCollect;
    public Transform tfCollect_chest;
    public Animator animIcon;

    [Header("[ Chest ]")]
    public AnimatedButton gachaButton;
    public Animator gachaAnim;
    public Image iconChest;

    [Header("[ Progress ]")]
    public int capacity;
    public Image progressBar;
    public TextMeshProUGUI gachaRemain;
    public TextMeshProUGUI gachaFull;
    public GameObject barProgress;

    [Header("[ Gacha Type]")]
    public string gachaName;
    
    private ChestData _pveChestData;
    private UIGachaButtonState _state;
    private bool isEmpty;
    private int _currentStar;

    protected override void OnInit()
    {
        // gachaName must name existing chest data; its icon path supplies the chest sprite only
        // when an Image loads from it.
        _pveChestData = ChestData.Get(gachaName);
        var image = CachedResources.Load<Image>(_pveChestData.icon);
        if (image != null) iconChest.overrideSprite = image.sprite;
    }

    public void ReloadStar(int nCurrentStar)
    {
        _currentStar = nCurrentStar;
        gachaRemain.text = string.Format("{0}/{1}", nCurrentStar, MAX_POINT);
        progressBar.fillAmount = (float)nCurrentStar / MAX_POINT;

        if (_currentStar >= MAX_POINT)
        {
            Available();
        }
        else
        {
            UnAvailable();
        }
    }

    public void Collect()
    {
        if (animIcon != null && animIcon.gameObject.activeInHierarchy == true)
        {
            animIcon.SetTrigger("Bounce");
        }
    }

    public void AddStar(int nAddStar)
    {
        _currentStar += nAddStar;

        // The bar is capped at full: with 7 stars plus 5, 12 % 10 is 2, but the total is at least
        // 10, so the bar tweens to 1 rather than 0.2.
        int barStars = _currentStar % MAX_POINT;
        if (_currentStar >= MAX_POINT)
        {
            barStars = MAX_POINT;
        }

        progressBar.DOFillAmount((float)barStars / MAX_POINT, 0.5f).OnComplete(()=> 
        {
            ReloadStar(_currentStar);
        });
    }

    private void Available()
    {
        StartCoroutine(RunAvailable());
    }

    IEnumerator RunAvailable()
    {
        gachaAnim.enabled = false;

        // Each call waits a random 0 to 0.3 seconds before showing the full chest.
        float delay = Random.Range(0f, 0.3f);
        yield return new WaitForSeconds(delay);

        gachaFull.gameObject.SetActive(true);
        iconChest.gameObject.SetActive(true);
        gachaAnim.enabled = true;

        barProgress.SetActive(false);
        tfCollect.gameObject.SetActive(false);
        gachaRemain.gameObject.SetActive(false);
    }

    private void UnAvailable()
    {
        gachaAnim.enabled = false;
        iconChest.gameObject.SetActive(false);

        gachaFull.gameObject.SetActive(false);

        barProgress.SetActive(true);
        tfCollect.gameObject.SetActive(true);
        gachaRemain.gameObject.SetActive(true);
    }

    public void OnGachaPressed()
    {
        // The counter text is visible in the below-MAX_POINT state set by UnAvailable and also
        // during RunAvailable's random wait, so it stands in for that state here.
        if (gachaRemain.gameObject.activeInHierarchy)
        {
            PVEProgressPopup.Open();
        }
        else 
        {
            AccountManager.CurrentUser.OpenPvEStarChest(_pveChestData.name, (success) =>
            {

            });
        }
    }
}
