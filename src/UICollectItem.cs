/*
 * One pooled flying currency icon. SetGold and SetGem take the sprite from a SpriteRenderer prefab
 * in Resources; addcount holds this icon's share.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UICollectItem : MonoBehaviour
{
    public Image icon;
    
    public int addcount = 0;

    public void SetGold()
    {
        icon.sprite = Resources.Load<SpriteRenderer>("Prefabs/Sprites/UI/collect_gold").sprite;
    }

    public void SetGem()
    {
        icon.sprite = Resources.Load<SpriteRenderer>("Prefabs/Sprites/UI/collect_gem").sprite;
    }
}
