/*
 * Scene singleton that fills the team slot widgets from the current user's team list, on init and
 * on each Reload. Slot i shows team member i, and slots past the end of the list are set empty.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UIMyTeam : SceneSingleton<UIMyTeam>
{
    /// <summary>
    /// Static and -1 by default; FTUEUpgradeSlot indexes myTeams with it, so it must hold a valid
    /// index before that property is read.
    /// </summary>
    public static int FtueUpgradableSlotIndex = -1;
    public static UITeamSlot FTUEUpgradeSlot
    {
        get
        {
            return _instance.myTeams[FtueUpgradableSlotIndex];
        }
    }

    public UITeamSlot[] myTeams;
    public Text totalHP;

    protected override void OnInit ()
    {
        base.OnInit();
        LoadTeams ();
    }

    public override void Reload()
    {
        LoadTeams (); 
    }

    void LoadTeams ()
    {
        // Clears the shared equip selection before the slots are refilled.
        UITeamSlot.SelectedEquip = null;

        List<UserCreature> teams = AccountManager.CurrentUser.GetTeams();

        for (int i = 0; i < myTeams.Length; i++)
        {
            if (i >= teams.Count)
            {
                myTeams[i].SetEmpty();
            }
            else
            {
                CreatureData cData = teams[i].cData;
                // A member without creature data leaves its slot as it was.
                if(cData != null)
                {
                    myTeams[i].goNormal.SetActive(true);
                    myTeams[i].title.text = cData.Title;

                    myTeams[i].creatureName = cData.name;
                    // The icon is the sprite of a SpriteRenderer prefab loaded from Resources at
                    // cData.icon.
                    SpriteRenderer sRenderer = Resources.Load<SpriteRenderer>(cData.icon);
                    myTeams[i].iconCreature.sprite = sRenderer.sprite;

                    Sprite spriteGem = Configure.DataToSprite(cData.type);
                    if (spriteGem != null)
                    {
                        myTeams[i].iconGem.overrideSprite = spriteGem;
                    }

                    myTeams[i].creatureLevel.text = teams[i].level.ToString();

                    myTeams[i].Reload(teams[i]);

                    myTeams[i].atkCount.text = string.Format ("x{0}", cData.attack);
                    myTeams[i].defCount.text = string.Format("x{0}", cData.defense);
                }
            }
        }
    }
}
