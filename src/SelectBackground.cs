/*
 * Shows or hides this background when a named change event arrives, and sets its two barriers up
 * for the current mode. On a jump it tweens the CreatureController singleton's transform toward
 * one side's barrier and plays barrier or damage animations. On jump start it drives the jumping
 * creature into that side's jaw and back out. OnJump stores the creature, the side and the offset,
 * and OnJumpHigh later reads them, so "Jump" must arrive before "JumpStart". Init must be called
 * for any of this to happen; OnDestroy removes the same four listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class SelectBackground : MonoBehaviour {

    [Tooltip("the local barrier")]
    public GameObject goLocalBarrier;
    [Tooltip("the opponent barrier")]
    public GameObject goOppBarrier;

    public Animator animLocalBarrier;
    public Animator animOppBarrier;

    /// <summary>
    /// rotateX, rotateY and rotateZ together form the Euler angles passed to DORotate in OnJump.
    /// posY and posZ are fixed targets, while posX is overwritten on every jump.
    /// </summary>
    [Tooltip("camera's rotation y")]
    public float rotateY;
    [Tooltip("camera's rotation z")]
    public float rotateZ;
    [Tooltip("camera's rotation x")]
    public float rotateX = 24f;

    [Tooltip("camera's position y")]
    public float posY = 19f;
    [Tooltip("camera's position z")]
    public float posZ = -37f;
    [Tooltip("camera's position x")]
    public float posX;

    /// <summary>
    /// In OnJumpHigh the jumping creature tweens to one of these jaws and is parented under it
    /// until it comes back out.
    /// </summary>
    public Transform localPosJaw;
    public Transform oppPosJaw;

    /// <summary>
    /// Set in OnJump and destroyed in OnDisable, so switching the background off removes the
    /// creature it was given.
    /// </summary>
    private GameObject _creature;
    /// <summary>
    /// These three are chosen together in OnJump by the sign of endPositionX, then read by
    /// OnJumpHigh and by tween callbacks.
    /// </summary>
    private GameObject goTriggeredBarrier;
    private Animator animTriggeredBarrier;
    private Transform triggeredPosJaw;

    private CreatureController cameraCreature;

    /// <summary>
    /// The singleton's world x when Jump fired. Below zero selects the local side; zero or above
    /// selects the opponent side.
    /// </summary>
    private float endPositionX;

    private float creatureOffset;
    /// <summary>
    /// OnJumpStart resets this to zero, so OnJumpHigh's first delay is always 0.1 s.
    /// </summary>
    private float fTriggerDelay;

    /// <summary>
    /// Listeners are registered only here, not in Awake or OnEnable.
    /// </summary>
    public void Init() {
        UnityEventManager.StartListeningStringEvent("ChangeBackground", OnChangeBackground);
        UnityEventManager.StartListeningGoEvent("Jump", OnJump);
        UnityEventManager.StartListeningBoolEvent("Wake", OnWake);
        UnityEventManager.StartListening("JumpStart", OnJumpStart);
    }

    void OnDestroy() {
        UnityEventManager.StopListeningStringEvent("ChangeBackground", OnChangeBackground);
        UnityEventManager.StopListeningGoEvent("Jump", OnJump);
        UnityEventManager.StopListeningBoolEvent("Wake", OnWake);
        UnityEventManager.StopListening("JumpStart", OnJumpStart);
    }

    void OnDisable() {
        if (_creature != null)
            Destroy(_creature);
    }

    /// <summary>
    /// A matching name on an inactive object activates it and resets the barriers. A mismatch on an
    /// active object deactivates it. A match while already active reapplies LightEnvSetting, if
    /// present, and resets the barriers. A mismatch while inactive does nothing.
    /// </summary>
    void OnChangeBackground(string changeName) {
        if (name.Equals(changeName) && !gameObject.activeInHierarchy) {
            gameObject.SetActive(true);
            InitCarniPlant();
        } else if (!name.Equals(changeName) && gameObject.activeInHierarchy) {
            gameObject.SetActive(false);
        } else if (name.Equals(changeName) && gameObject.activeInHierarchy) {
            LightEnvSetting lightEnvSetting = GetComponent<LightEnvSetting>();
            if (lightEnvSetting != null)
                lightEnvSetting.SetCameraSetting();
            InitCarniPlant();
        }
    }

    /// <summary>
    /// In a see-saw duel both barriers are shown and put in "Sleep"; otherwise both are hidden.
    /// Each barrier is checked on its own, so a missing reference skips only that one.
    /// </summary>
    void InitCarniPlant() {
        if (ZenbeVik.IsSeeSawDuel) {
            if (goOppBarrier != null && animOppBarrier != null) {
                goOppBarrier.SetActive(true);
                animOppBarrier.Play("Sleep");
            }
            if (goLocalBarrier != null && animLocalBarrier != null) {
                goLocalBarrier.SetActive(true);
                animLocalBarrier.Play("Sleep");
            }
        }
        else {
            if (goLocalBarrier != null)
                goLocalBarrier.SetActive(false);
            if (goOppBarrier != null)
                goOppBarrier.SetActive(false);
        }
    }

    /// <summary>
    /// A local win wakes the opponent barrier and a loss wakes the local one. The event is ignored
    /// while this object is inactive in the hierarchy.
    /// </summary>
    void OnWake(bool bLocalWin) {
        if (!gameObject.activeInHierarchy)
            return;

        Debug.Log(gameObject);

        Debug.Log("WAKE");
        if (bLocalWin) {
            Debug.Log("WAKE_OPP");
            if (goOppBarrier != null && animOppBarrier != null) {
                Debug.Log("WAKE_OPP_ANIM");
                animOppBarrier.SetTrigger("Wake");
            }
        } else {
            Debug.Log("WAKE_LOCAL");
            if (goLocalBarrier != null && animLocalBarrier != null) {
                Debug.Log("WAKE_LOCAL_ANIM");
                animLocalBarrier.SetTrigger("Wake");
            }
        }
    }

    void OnJump(GameObject goCreature) {
        if (!gameObject.activeInHierarchy)
            return;

        if (goOppBarrier == null)
            return;

        _creature = goCreature;
        cameraCreature = CreatureController.Instance;

        // The opponent barrier is activated here whether or not the duel mode shows barriers.
        goOppBarrier.SetActive(true);

        Debug.Log("creature local position X " + _creature.transform.localPosition.x);
        Debug.Log("creature world position X " + _creature.transform.position.x);

        endPositionX = cameraCreature.transform.position.x;

        if (endPositionX < 0) {
            goTriggeredBarrier = goLocalBarrier;
            animTriggeredBarrier = animLocalBarrier;
            triggeredPosJaw = localPosJaw;
        }
        else {
            goTriggeredBarrier = goOppBarrier;
            animTriggeredBarrier = animOppBarrier;
            triggeredPosJaw = oppPosJaw;
        }

        // For example, endPositionX of -3 gives an offset of -6, and 4 gives +6.
        creatureOffset = endPositionX < 0 ? -6f : 6f;
        float localHPBarAmount = UIController.Instance.localHPBar.fillAmount;
        // Only an exact fill of 0 or 1 takes the grab path. With the barrier at x=10 and offset 6,
        // posX becomes 16, and "Grab" fires after the 0.6 s move.
        if (localHPBarAmount == 0f || localHPBarAmount == 1f) {
            if (goTriggeredBarrier != null) {
                posX = goTriggeredBarrier.transform.position.x + creatureOffset;
                cameraCreature.transform.DORotate(new Vector3(rotateX, rotateY, rotateZ), 0.6f);
                cameraCreature.transform.DOMove(new Vector3(posX, posY, posZ), 0.6f).SetEase(Ease.OutBack).OnComplete(() => {
                    if (animTriggeredBarrier != null)
                        animTriggeredBarrier.SetTrigger("Grab");
                });
            }
        } else {
            // Otherwise the target is the current x plus the offset.
            posX = cameraCreature.transform.position.x;

            cameraCreature.transform.DORotate(new Vector3(rotateX, rotateY, rotateZ), 0.6f);
            cameraCreature.transform.DOMove(new Vector3(posX + creatureOffset, posY, posZ), 0.6f).SetEase(Ease.OutBack).OnComplete(() => {
                _creature.GetComponent<Animator>().SetBool("IsDamaged", true);
                _creature.GetComponent<Animator>().SetTrigger("Damaged");

                // Only a strictly positive side returns, after 1.2 s, to posX minus the offset.
                // Starting at x=5, it goes to 11 and then to -1 before celebrating.
                if (endPositionX > 0) {
                    cameraCreature.transform.DORotate(new Vector3(21, rotateY, rotateZ), 1f).SetDelay(1.2f);
                    cameraCreature.transform.DOMoveX(posX - creatureOffset, 1f).SetDelay(1.2f).OnComplete(() => {
                        cameraCreature.OnLocalCelebrate();
                    });
                }
            });
        }
    }

    /// <summary>
    /// Timeline: after 0.1 s the creature shrinks to zero over 0.033 s while moving to the jaw over
    /// 0.3 s, then is parented to it. comebackDelay is 0.1+0.3+2.6=3.0 s. At 2.9 s it is reparented
    /// here and plays damage. From 3.0 s it grows, turns, rises and moves out over 0.8 s.
    /// </summary>
    void OnJumpHigh() {
        if (!gameObject.activeInHierarchy)
            return;

        float direction = endPositionX < 0 ? -1f : 1f;
        float delay = 0.1f + fTriggerDelay;
        float toTriggeredBarrierTime = 0.3f;
        float idleTimeInBarrier = 2.6f;
        float comebackDelay = delay + toTriggeredBarrierTime + idleTimeInBarrier;
        float comeBacktime = 0.8f;
        float yOffset = 4f;

        if (_creature != null) {
            float posy = _creature.transform.localPosition.y;
            // Captured before any shrink tween, so the regrow target is twice the scale at call
            // time.
            Vector3 vScale = _creature.transform.localScale * 2f;

            var shadow = _creature.GetComponent<CreatureShadow>();
            if (shadow != null)
                shadow.SetActive(false);

            _creature.transform.DOScale(Vector3.zero, toTriggeredBarrierTime/3f).SetDelay(delay).SetEase(Ease.OutQuad);
            _creature.transform.DOMove(triggeredPosJaw.position, toTriggeredBarrierTime).SetDelay(delay).SetEase(Ease.OutQuad).OnComplete(() => {
                _creature.transform.SetParent(triggeredPosJaw);
            });
            _creature.transform.DOScale(Vector3.zero, 0.1f).SetDelay(comebackDelay - 0.1f).OnComplete(() => {
                _creature.transform.SetParent(transform);
                _creature.GetComponent<Animator>().SetBool("IsDamaged", true);
                _creature.GetComponent<Animator>().SetTrigger("Damaged");

                if (shadow != null)
                    shadow.SetActive(true);
            });
                
            Vector3 trigPos = goTriggeredBarrier.transform.position;
            // One unit back from the barrier toward x=0. A barrier at x=10 with direction 1 gives
            // x=9, at the creature's earlier local y and z=1.
            Vector3 endGoalPosition = new Vector3(trigPos.x - direction, posy, 1f);

            _creature.transform.DOScale(vScale, 0.3f).SetDelay(comebackDelay).SetEase(Ease.InQuad);
           
            // Uses -60 unless endPositionX is strictly positive.
            float angle = -60f;
            if(endPositionX > 0) {
                angle = 60f;
            }

            _creature.transform.DOLocalRotate(new Vector3(0f, angle, 0f), comeBacktime).SetDelay(comebackDelay);
            // Adds a 4-unit lift that runs alongside the DOMove to endGoalPosition over the same
            // 0.8 s.
            _creature.transform.DOBlendableMoveBy(Vector3.up * yOffset, comeBacktime).SetDelay(comebackDelay);
            _creature.transform.DOMove(endGoalPosition, comeBacktime).SetDelay(comebackDelay).SetEase(Ease.OutQuad);
            cameraCreature.transform.DOMoveX(endGoalPosition.x, comeBacktime).SetDelay(comebackDelay).SetEase(Ease.OutCirc);

            Debug.Log(endPositionX);
            Debug.Log(creatureOffset);
            Debug.Log(endPositionX - creatureOffset);


            // At 3.8 s a positive side moves back to endPositionX over 1 s, then celebrates.
            if (endPositionX > 0) {
                cameraCreature.transform.DOMoveX(endPositionX, 1f).SetDelay(comebackDelay + comeBacktime).SetEase(Ease.OutCirc).OnComplete(() => {
                    cameraCreature.OnLocalCelebrate();
                });
            }
        }
    }

    void OnJumpStart() {
        fTriggerDelay = 0;
        // Invoke calls by method name, so renaming OnJumpHigh silently breaks this call.
        Invoke("OnJumpHigh", fTriggerDelay);
    }
}
