/*
 * Plays a reveal for a newly obtained creature over the showroom background, then restores the
 * current PvE map background on close. Open picks the creature name, ReloadInfo hides and parks
 * every piece of UI and starts the RunInfo coroutine. RunInfo times the coin's entrance, shake,
 * flip and shrink, then grows the 3D model and shows the banner text. The _showModel flag, set at
 * the end of RunInfo, gates OnTabPressed: the first tap finishes the typed description and the
 * second tap closes the popup.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;

public class LobbyNewCreaturePopup : BasePopup<LobbyNewCreaturePopup>
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI desc;
    public TextEffect descEffect;
    public GameObject moveTextTop;
    public GameObject moveTextBottom;
    public GameObject goBanner;
    public GameObject goClose;
    
    [Header("[ Creature Item ]")]
    public UICreatureItem newItem;
    public MeshRenderer meshCoinCreature;

    [Header("[ 3D Creature Dock ]")]
    public GameObject goCreature;
    public GameObject goCreatureFrom;

    [Header("[ Particles ]")]
    public GameObject fxApear;
    public GameObject fxSpeedlines;

    GameObject _goModel = null;
    string _creatureName;
    bool _showModel = false;

    /// <summary>
    /// Reads the name from ZenbeVik.NewCreatureReward and clears it after opening, so the same name
    /// is shown only once. With an empty name the popup stays closed and the callback runs at once.
    /// With no popup instance, neither happens.
    /// </summary>
    public static void Open(OnPopupClose callback)
    {
        if (_popup != null)
        {
            if (!string.IsNullOrEmpty(ZenbeVik.NewCreatureReward))
            {
                _popup.ReloadInfo(ZenbeVik.NewCreatureReward);
                _popup.OpenPopup(callback);

                ZenbeVik.NewCreatureReward = string.Empty;
            } else {
                callback();
            }
        }
    }

    /// <summary>
    /// Opens for the given name and leaves ZenbeVik.NewCreatureReward untouched.
    /// </summary>
    public static void Open(string creatureName, OnPopupClose callback)
    {
        if (_popup != null)
        {
            _popup.ReloadInfo(creatureName);
            _popup.OpenPopup(callback);
        }
    }

    void ReloadInfo(string cName)
    {
        UnityEventManager.TriggerStringEvent("ChangeBackground", "showroom");
        
        // Zero-duration tweens park the text bars off screen at -1500 and 1500 on X, so RunInfo
        // can slide them in from opposite sides.
        moveTextTop.SetActive(false);
        moveTextTop.transform.DOLocalMoveX(-1500f, 0f);
        moveTextBottom.SetActive(false);
        moveTextBottom.transform.DOLocalMoveX(1500f, 0f);

        goClose.SetActive(false);
        goBanner.SetActive(false);
        goBanner.transform.DOLocalMoveY(1500f, 0f);
        title.enabled = false;
        desc.enabled = false;
        
        _creatureName = cName;
        fxApear.SetActive(false);
        fxSpeedlines.SetActive(true);
        meshCoinCreature.enabled = false;
        _showModel = false;
        
        // Removes the model from a previous run, so a reopened popup never holds two.
        if (_goModel != null) Destroy(_goModel);

        StartCoroutine(RunInfo());
    }

    IEnumerator RunInfo()
    {
        yield return new WaitForSeconds(1f);

        // Resets scale and tilt on every run, because the previous run flipped the coin and shrank
        // it to zero.
        meshCoinCreature.enabled = true;
        meshCoinCreature.transform.localScale = Vector3.one * 1100f;
        meshCoinCreature.transform.localEulerAngles = Vector3.left * 90f;

        moveTextTop.SetActive(true);
        moveTextBottom.SetActive(true);
        moveTextTop.transform.DOLocalMoveX(0f, 1f).SetEase(Ease.OutQuint);
        moveTextBottom.transform.DOLocalMoveX(0f, 1f).SetEase(Ease.OutQuint);
        
        // Counted from opening: the coin appears at 1 s and shakes until 2.5 s, then flips at 2.5
        // s. The coin shrink (delayed 2 s) and the model growth both begin at 4.5 s, and the
        // banner follows at 5.5 s.
        float shakeDuration = 1.5f;
        float rotateDuration = 0.5f;
        
        UserCreature uCreature = new UserCreature(_creatureName, 0, 1);
        
        // This copies the slot-1 texture from the coin prefab, so both renderers need at least two
        // materials. Renderer.materials gives this renderer its own material instances. A creature
        // without data keeps the coin as it is, as the model below is skipped.
        if (uCreature.cData != null)
        {
            MeshRenderer r = Resources.Load<MeshRenderer>(uCreature.cData.coin);
            meshCoinCreature.materials[1].mainTexture = r.sharedMaterials[1].mainTexture;
        }

        meshCoinCreature.transform.DOShakeRotation(shakeDuration, 30f, 50, 90f, false);
        meshCoinCreature.transform.DOShakePosition(shakeDuration, 30f, 50, 90f, false, false);

        yield return new WaitForSeconds(shakeDuration);
        
        fxApear.SetActive(true);
        
        // LocalAxisAdd adds 180 degrees about local Z to the current angle, which flips the coin
        // in 0.2 s.
        meshCoinCreature.transform.DORotate(Vector3.forward * 180f, 0.2f, RotateMode.LocalAxisAdd);
        moveTextTop.transform.DOLocalMoveX(1500f, 1f).SetEase(Ease.OutQuint).SetDelay(1f);
        moveTextBottom.transform.DOLocalMoveX(-1500f, 1f).SetEase(Ease.OutQuint).SetDelay(1f);
        meshCoinCreature.transform.DOScale(Vector3.zero, 1.5f).SetEase(Ease.OutQuint).SetDelay(rotateDuration + shakeDuration);            
        
        yield return new WaitForSeconds(rotateDuration + shakeDuration);

        if (uCreature.cData != null)
        {
            _goModel = Util.AddChild(goCreature, Resources.Load<GameObject>(uCreature.cData.model));
            _goModel.transform.localPosition = Vector3.zero;

            // Keeps the prefab's own scale as the target of the grow tween below, which starts
            // from zero.
            Vector3 previousScale = _goModel.transform.localScale;
            _goModel.transform.localScale = Vector3.zero;
            NGUITools.SetChildLayer(_goModel.transform, 0);
            
            _goModel.GetComponent<Animator>().Play("Idle");
            
            CreatureShadow cShadow = _goModel.GetComponent<CreatureShadow>();
            if (cShadow != null) cShadow.activated = false;
            
            _goModel.transform.RotateAround(goCreature.transform.position, Vector3.up, -28);
           
            // The title, description and close button appear only once the model reaches full
            // size.
            _goModel.transform.DOScale(previousScale, 1f)
                .OnComplete(() => {
                    _goModel.GetComponent<Animator>().SetTrigger("Celebration");

                    fxSpeedlines.SetActive(false);

                    goBanner.SetActive(true);
                    goBanner.transform.DOLocalMoveY(783f, 0.5f).SetEase(Ease.OutBack);
                    title.text = uCreature.cData.Title;
                    title.enabled = true;
                    desc.text = uCreature.cData.Desc;
                    desc.enabled = true;
                    descEffect.enabled = true;
                    
                    goClose.SetActive(true);
                })
                .SetEase(Ease.OutQuint);
        }

        // Set as soon as the grow tween starts, before it completes. When cData is null, no model
        // or text ever appears, yet taps are still accepted from here on.
        _showModel = true;
    }

    public void OnTabPressed()
    {
        if (_showModel)
        {
            if (!descEffect.TeleTypeComplete)
            {
                descEffect.CompleteTeletype();
            }
            else ClosePopup();
        }
    }

    protected override void OnClose ()
    {
        base.OnClose();

        UnityEventManager.TriggerStringEvent("ChangeBackground", PvEMapData.Current.map);
    }
}
