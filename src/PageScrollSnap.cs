using UnityEngine;

/// <summary>
/// Horizontal page scroll of the lobby: 0 shop, 1 team, 2 main, 3 quests.
/// </summary>
public class PageScrollSnap : MonoBehaviour
{
    public static int StartPage = 2;

    public bool Interactable { get; set; }

    public float HorizontalNormalizedPosition
    {
        get { throw new System.NotImplementedException(); }
    }
}
