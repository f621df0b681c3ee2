/*
 * Reports whether the network is reachable. The live Unity reachability is polled only on some
 * reads; other reads return a cached state that Init, SetOffLine and SetOnline write. The two
 * setters also call UICheckInternet, when it exists, with true for offline and false for online.
 */
using UnityEngine;


public class CheckInternet {
	public static bool InternetAvailable {
		get {
			// Counts 0 to 5 take the cached branch and step up, so from a reset the seventh read
			// polls; the polled value is returned but not stored in _internetstate.
			if (_checkCount > CHECK_INTERVAL) {
				_checkCount = 0;
				return Application.internetReachability != NetworkReachability.NotReachable;
			} else {
				_checkCount++;
				return _internetstate != NetworkReachability.NotReachable;
			}
	    }
	}

    public const int CHECK_INTERVAL = 5;    
	private static int _checkCount;
    private static NetworkReachability _internetstate;

    public static void Init() {
		_internetstate = Application.internetReachability;
    }

    public static void SetOffLine() {
        _internetstate = NetworkReachability.NotReachable;
        if (UICheckInternet.Instance != null) {
            UICheckInternet.Instance.OnCheckInternet(true);
        }
    }

    public static void SetOnline() {
        _internetstate = Application.internetReachability;
        if (UICheckInternet.Instance != null) {
            UICheckInternet.Instance.OnCheckInternet(false);
        }
    }
}
