/// <summary>
/// Callback given one JSONObject, returning nothing.
/// </summary>
public delegate void OnApiCallBack(JSONObject recv);
