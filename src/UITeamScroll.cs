using UnityEngine;

public class UITeamScroll : SceneSingleton<UITeamScroll>
{
    public GameObject goArrows;

    public void MoveTeamSection()
    {
        throw new System.NotImplementedException();
    }

    public void MoveCreatureSection(bool bAnimate)
    {
        throw new System.NotImplementedException();
    }
}
