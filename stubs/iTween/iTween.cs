// Stand-in for the iTween plug-in: MoveTo along a path as a component on the target, with onstart/oncomplete messages sent by name.
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves its object along straight segments between the path points, placed by the eased share of
/// the total length, unlike iTween, which follows a curved spline through them; this stub has only
/// two ease types, where iTween has many.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutExpo, linear }

	Vector3[] _path;
	float[] _lengths;
	float _total, _time, _elapsed;
	EaseType _ease;
	string _onStart, _onComplete;
	bool _done;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>Moves the object along "path" (from its position first unless "movetopath" is false) over "time" seconds.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		var it = target.AddComponent<iTween>();
		var pts = new List<Vector3>((Vector3[])args["path"]);
		if (!(args["movetopath"] is bool b && !b) && (pts.Count == 0 || pts[0] != target.transform.position)) pts.Insert(0, target.transform.position);
		it._path = pts.ToArray();
		it._time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		it._ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		it._onComplete = args["oncomplete"] as string;
		it._lengths = new float[it._path.Length];
		for (int i = 1; i < it._path.Length; i++) it._total += it._lengths[i] = Vector3.Distance(it._path[i - 1], it._path[i]);
		it._onStart = args["onstart"] as string;
	}

	/// <summary>Stops and removes every iTween on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (var it in target.GetComponents<iTween>()) { it._done = true; Destroy(it); }
	}

	static float Eased(EaseType e, float f) { return e == EaseType.linear ? f : EaseMath.Apply(Ease.OutExpo, f); }

	void Start()
	{
		if (_onStart != null && !_done) gameObject.SendMessage(_onStart, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (_done) return;
		_elapsed += Time.deltaTime;
		float f = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		float d = Eased(_ease, f) * _total;
		Vector3 p = _path[_path.Length - 1];
		for (int i = 1; i < _path.Length; i++)
		{
			if (d <= _lengths[i] && _lengths[i] > 0f) { p = Vector3.Lerp(_path[i - 1], _path[i], d / _lengths[i]); break; }
			d -= _lengths[i];
		}
		transform.position = p;
		if (f < 1f) return;
		_done = true;
		Destroy(this);
		if (_onComplete != null) gameObject.SendMessage(_onComplete, SendMessageOptions.DontRequireReceiver);
	}
}
