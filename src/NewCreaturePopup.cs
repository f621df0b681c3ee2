/*
 * Runs the same coin-to-model creature reveal as LobbyNewCreaturePopup, with three differences. It
 * opens before loading the creature, it restores the gacha background on close, and it restarts
 * the typed description on later runs. ReloadInfo resets the UI and starts RunInfo, which shakes,
 * flips and shrinks the coin, then grows the model and shows the banner text in the grow tween's
 * completion callback. OnTabPressed waits until the description is enabled, so taps during the
 * reveal are ignored.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;

public class NewCreaturePopup : BasePopup<NewCreaturePopup>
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
    /// OpenPopup runs before ReloadInfo here, so the popup is already open when the UI is reset and
    /// the coroutine starts.
    /// </summary>
    public static void Open(string creatureName, OnPopupClose callback)
    {
        if (_popup != null)
        {
            _popup.OpenPopup(callback);
            _popup.ReloadInfo(creatureName);
        }
    }

    void ReloadInfo(string cName)
    {
        UnityEventManager.TriggerStringEvent("ChangeBackground", "showroom");
        goClose.SetActive(false);
        
        moveTextTop.SetActive(false);
        // Parks the text bars off screen, so RunInfo can slide them in to X 0 and then out the
        // other side.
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
        
        // Destroys the previous run's model, so repeated opens keep only one model in the dock.
        if (_goModel != null) Destroy(_goModel);

        StartCoroutine(RunInfo());
    }

    IEnumerator RunInfo()
    {
        yield return new WaitForSeconds(1f);

        meshCoinCreature.enabled = true;
        // Resets the coin, which the previous run flipped 180 degrees and scaled to zero.
        meshCoinCreature.transform.localScale = Vector3.one * 1100f;
        meshCoinCreature.transform.localEulerAngles = Vector3.left * 90f;

        moveTextTop.SetActive(true);
        moveTextBottom.SetActive(true);
        moveTextTop.transform.DOLocalMoveX(0f, 1f).SetEase(Ease.OutQuint);
        moveTextBottom.transform.DOLocalMoveX(0f, 1f).SetEase(Ease.OutQuint);
        
        float shakeDuration = 1.5f;
        float rotateDuration = 0.5f;
        
        UserCreature uCreature = new UserCreature(_creatureName, 0, 1);
        
        // Copies the slot-1 texture of the creature's coin prefab onto this coin's own material
        // instance.
        MeshRenderer r = Resources.Load<MeshRenderer>(uCreature.cData.coin);
        meshCoinCreature.materials[1].mainTexture = r.sharedMaterials[1].mainTexture;

        meshCoinCreature.transform.DOShakeRotation(shakeDuration, 30f, 50, 90f, false);
        meshCoinCreature.transform.DOShakePosition(shakeDuration, 30f, 50, 90f, false, false);

        yield return new WaitForSeconds(shakeDuration);
        
        fxApear.SetActive(true);
        
        // This starts 1.5 s after the coin appears. The shrink below waits 2 s, so it begins
        // together with the model's growth after the next wait.
        meshCoinCreature.transform.DORotate(Vector3.forward * 180f, 0.2f, RotateMode.LocalAxisAdd);
        moveTextTop.transform.DOLocalMoveX(1500f, 1f).SetEase(Ease.OutQuint).SetDelay(1f);
        moveTextBottom.transform.DOLocalMoveX(-1500f, 1f).SetEase(Ease.OutQuint).SetDelay(1f);
        meshCoinCreature.transform.DOScale(Vector3.zero, 1.5f).SetEase(Ease.OutQuint).SetDelay(rotateDuration + shakeDuration);                
        yield return new WaitForSeconds(rotateDuration + shakeDuration);

        if (uCreature.cData != null)
        {
            _goModel = Util.AddChild(goCreature, Resources.Load<GameObject>(uCreature.cData.model));
            _goModel.transform.localPosition = Vector3.zero;

            // Keeps the prefab scale as the grow target and starts the model from zero.
            Vector3 previousScale = _goModel.transform.localScale;
            _goModel.transform.localScale = Vector3.zero;
            NGUITools.SetChildLayer(_goModel.transform, 0);
            
            _goModel.GetComponent<Animator>().Play("Idle");
            
            CreatureShadow cShadow = _goModel.GetComponent<CreatureShadow>();
            if (cShadow != null) cShadow.activated = false;
            
            // Turns the model 28 degrees about world up, through the dock position.
            _goModel.transform.RotateAround(goCreature.transform.position, Vector3.up, -28);
           
            _goModel.transform.DOScale(previousScale, 1f)
                .OnComplete(() => {
                    _goModel.GetComponent<Animator>().SetTrigger("Celebration");

                    fxSpeedlines.SetActive(false);

                    goBanner.SetActive(true);
                    goBanner.transform.DOLocalMoveY(783f, 0.5f).SetEase(Ease.OutBack);
                    title.text = uCreature.cData.Title;
                    title.enabled = true;
                    desc.text = uCreature.cData.Desc;
                    // Writes the new text length into textInfo.characterCount before the typing
                    // effect runs.
                    desc.textInfo.characterCount = desc.text.Length;
                    desc.enabled = true;

                    // Enabling an already enabled component does nothing, so on a repeated run the
                    // typing is restarted with the new length instead.
                    if(!descEffect.enabled)
                    {
                        descEffect.enabled = true;
                    }
                    else{
                        descEffect.ReStartTeletype( desc.text.Length  );
                    }
                    
                    goClose.SetActive(true);
                })
                .SetEase(Ease.OutQuint);
        }

        // Set when the growth starts. OnTabPressed also needs desc.enabled, which stays false
        // until the completion callback above.
        _showModel = true;
    }

    public void OnTabPressed()
    {
        // The first tap completes the typing and the next one closes the popup.
        if (_showModel && desc.enabled)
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

        // Returns to the gacha background in place of the showroom one set in ReloadInfo.
        UnityEventManager.TriggerStringEvent("ChangeBackground", "gacha");
    }
}
