/// <summary>
/// Delegate taking a received JSONObject and an OnApiCallBack, returning nothing.
/// </summary>
public delegate void OnAPIreceiver(JSONObject recv, OnApiCallBack callback);
