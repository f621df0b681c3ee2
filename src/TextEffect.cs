/*
 * Animates a TextMeshPro label from Start, either blinking its alpha between two limits or
 * revealing its characters one by one. One coroutine does all the work. CompleteTeletype ends a
 * reveal through a flag, and ReStartTeletype reruns the coroutine with a given character count.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

using TMPro;


public class TextEffect : MonoBehaviour {
    private TextMeshProUGUI _text;
    public float alphaMin = 0f; //최소 투명도
	public float alphaMax = 1f; //최대 투영도
	public float speed = 0.05f; //텍스트 출력 속도

	public float reStartDelay = 1f;  //효과 재시작 대기
    public bool repeatTeletype = false;  

    public EffectType effect = EffectType.BLINK;

    private bool teletypeComplete = false;

    public bool TeleTypeComplete {
        get {
            return teletypeComplete;
        }
    }

    void Start() {
        teletypeComplete = false;
        StartCoroutine("RunStart");                
    }
    
    private IEnumerator RunStart() {
		_text = (gameObject.GetComponent<TextMeshProUGUI >() == null) ? gameObject.AddComponent<TextMeshProUGUI>() : gameObject.GetComponent<TextMeshProUGUI>();        
		// The count is read once per run, so text changed later is revealed against this number
		// until ReStartTeletype sets a new one.
		int totalVisibaleCharacter = _text.textInfo.characterCount;
		int counter = 0;
		_text.alpha = alphaMin;
		int visibleCount;
		
		switch (effect) {
		case EffectType.NONE:
			break;
		case EffectType.BLINK:
			
			while (true) {				
                    _text.DOFade(alphaMax, reStartDelay).OnComplete(() => {
					    _text.DOFade(alphaMin, reStartDelay);		
					});
					
				// A cycle fades up over reStartDelay and back over reStartDelay; waiting twice
				// that plus 0.1 s (2.1 s at the default) lets it finish first. This loop never
				// exits.
				yield return new WaitForSeconds(reStartDelay * 2f + 0.1f);
			}
			
		case EffectType.TELETYPE:
			_text.alpha = alphaMax;
			
			while (true) {                
				// Empty text or a completion request shows every character and ends the reveal.
				if (_text.text.Length == 0 || teletypeComplete == true) {
					_text.maxVisibleCharacters = totalVisibaleCharacter;
					break;
				}
				
				// The modulo runs visibleCount from 0 through the full count, for five characters
				// 0 to 5, then wraps to 0 when repeating.
				visibleCount = counter % (totalVisibaleCharacter + 1);
				_text.maxVisibleCharacters = visibleCount;

				if (visibleCount >= totalVisibaleCharacter) {
                    // With repeat on, the full text holds for reStartDelay before the counter
                    // wraps and the reveal starts over.
                    if (repeatTeletype == false) {
                        teletypeComplete = true;
                        break;
                    } else {
                        teletypeComplete = false;
						yield return new WaitForSeconds(reStartDelay);
                    }
				}		
				
				counter += 1;
				yield return new WaitForSeconds(speed);
			}
            
			break;
		} 
    }

    public void CompleteTeletype() {
        teletypeComplete = true;
    }

    public void ReStartTeletype(int characterCount) {        
        teletypeComplete = false;        
        // This value becomes totalVisibaleCharacter when RunStart starts again.
        _text.textInfo.characterCount = characterCount;
        // A repeating teletype may still run; it is stopped so one reveal drives the text.
        StopCoroutine("RunStart");
        StartCoroutine("RunStart");
    }
}
