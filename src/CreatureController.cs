using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's creatures; its transform is the creature camera's.
/// </summary>
public class CreatureController : SceneSingleton<CreatureController> {

	public Transform localTeam;
	public Transform oppTeam;

	List<Animator> _local = new List<Animator> ();
	List<Animator> _opp = new List<Animator> ();

	/// <summary>
	/// The tutorial's own team (the stage's creatures) in place of the local one.
	/// </summary>
	public static void LoadFTUELocal() {
		_instance.LoadTeam (_instance.localTeam, PvEData.Current.localCreatures, _instance._local);
	}

	public void Load(SproutCharacter local, SproutCharacter opp) {
		LoadTeam (localTeam, local.userCreatures, _local);
		LoadTeam (oppTeam, opp.userCreatures, _opp);
	}

	void LoadTeam(Transform parent, List<UserCreature> creatures, List<Animator> models) {
		foreach (Animator model in models)
			Destroy (model.gameObject);
		models.Clear ();
		foreach (UserCreature creature in creatures) {
			Animator model = Util.AddChild (parent.gameObject, Resources.Load<GameObject> (creature.cData.model)).GetComponent<Animator> ();
			model.Play ("Idle");
			models.Add (model);
		}
	}

	public void OnLocalCelebrate() {
		foreach (Animator model in _local)
			model.SetTrigger ("Celebration");
	}
}
