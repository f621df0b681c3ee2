/*
 * Drives the 3D gacha chest. InitChest spawns the chest model named by ChestData as a sibling and
 * resets flags and effects. Update replays the idle wobble at random intervals until the first
 * open. OnMouseUp passes several guards, fires the open trigger and picks effects from
 * GachaStage's NextResult. It then starts RunOpenGacha, which shakes the chest and after 0.5 s
 * asks GachaStage to open; a true result lets the chest be tapped again. OpenFTUE plays the open
 * visuals with none of those guards.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class UIChest : MonoBehaviour
{
    public GameObject goChest;
    public Animator animChest;

    public GameObject goFxOpenCreatures;
    public GameObject goFxOpenCoins;

    public GameObject goBackButton;
    public GameObject goFxGlow;

    private bool _opened = false;
    private bool _started = false;

    private float _startTime = 0;

    public bool interactable = true;
    
    public ParticleSystem[] ps = new ParticleSystem[4];

    float _nextShake = 3.0f;

    public void InitChest(string chestName)
    {
        interactable = true;

        _opened = false;
        _started = false;

        // realtimeSinceStartup is not slowed by Time.timeScale, so the idle timer runs even when
        // the game is paused.
        _startTime = Time.realtimeSinceStartup;

        goFxOpenCreatures.SetActive(false);
        goFxOpenCoins.SetActive(false);

        goFxGlow.SetActive(false);
        goBackButton.SetActive(false);

        // The previous model is destroyed first so repeated InitChest calls do not stack chests.
        if (goChest != null)
        {
            Destroy(goChest);
        }

        ChestData cData = ChestData.Get(chestName);
        // The model is added under this object's parent, making it a sibling of the chest
        // controller.
        goChest = Util.AddChild(gameObject.transform.parent.gameObject, Resources.Load<GameObject>(cData.model));

        animChest = goChest.GetComponent<Animator>();
    }

    private void Update()
    {
        if(_started)
        {
            return;
        }

        // The first wobble comes 3 s after init; later gaps are drawn from 3 to 8 s.
        if (Time.realtimeSinceStartup - _startTime >= _nextShake)
        {
            _nextShake = UnityEngine.Random.Range(3.0f, 8.0f);

            // Playing "Idle" from normalized time 0 restarts the clip as a wobble.
            animChest.Play("Idle", -1, 0);

            _startTime = Time.realtimeSinceStartup;
        }
    }

    private void OnMouseDown()
    {
    }

    private void OnMouseDrag()
    {
    }
    
    private void OnMouseUp()
    {
        // Taps are ignored when the chest is not interactable, is already opening, gacha is
        // unavailable or the new-creature popup is showing.
        if(!interactable)
        {
            return;
        }

        if (_opened)
        {
            return;
        }

		if(!GachaStage.Instance.AvailableGacha())
		{
			return;
		}

		if(NewCreaturePopup.IsOpen)
		{
			return;
		}

        // The first open uses the "Open" trigger; taps after RunOpenGacha clears _opened use
        // "ReOpen".
        if (!_started)
        {
			_started = true;

			animChest.SetTrigger("Open");

			goFxGlow.SetActive(true);
        }
        else if(_started && !_opened)
        {
			animChest.SetTrigger("ReOpen");
            
			goFxGlow.SetActive(true);
        }

        // Set before the coroutine starts, so taps during the 0.5 s shake are rejected.
        _opened = true;

        if (GachaStage.Instance.NextResult != GachaResult.None)
        {
            GachaStage.Instance.ResetGachaBox();
        }

		// NextResult is read after ResetGachaBox, so the effect choice follows the state left by
		// that reset.
		GachaResult eResult = GachaStage.Instance.NextResult;

        // Creature results restart every particle system under the creature effect. Gem results
        // reuse that effect without a restart. Any other result shows the coin effect.
        if (eResult == GachaResult.Creature)
        {
            goFxOpenCreatures.SetActive(true);

            var ps = goFxOpenCreatures.GetComponentsInChildren<ParticleSystem>();

            foreach (var p in ps)
            {
                p.Clear();
                p.Play();
            }
        }
        else if (eResult == GachaResult.Gem)
        {
            goFxOpenCreatures.SetActive(true);
        }
        else
        {
            goFxOpenCoins.SetActive(true);
        }

        StartCoroutine(RunOpenGacha());
    }

    /// <summary>
    /// The shake lasts as long as the wait; if OpenGacha returns false, _opened stays true and the
    /// chest ignores taps until InitChest.
    /// </summary>
    private IEnumerator RunOpenGacha()
    {
        goChest.transform.DOShakePosition(0.5f, 0.5f, 20, 90.0f);
        
        goBackButton.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        
		if(GachaStage.Instance.OpenGacha())
		{
			_opened = false;
		}
    }

    public void OpenFTUE()
    {
        animChest.SetTrigger("Open");
        goFxGlow.SetActive(true);
        if (!goFxOpenCreatures.activeSelf)
        {
            goFxOpenCreatures.SetActive(true);
        }
        else
        {
            // When the creature effect is already active, activating it again would not restart
            // it, so each system in ps is replayed instead.
            for (int i = 0; i < ps.Length; i++)
            {
                ps[i].Play();
            }
        }
    }
}
