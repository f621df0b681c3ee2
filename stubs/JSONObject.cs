// Stand-in for the JSONObject plug-in (global namespace): a JSON parser and compact writer with the members src/ uses.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    enum Kind { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    Kind _kind = Kind.NULL;
    double _num;
    bool _bool;

    /// <summary>Object values (parallel to keys) or array elements.</summary>
    public List<JSONObject> list;
    public List<string> keys;
    public string str;

    public float n { get { return (float)_num; } }
    public bool b { get { return _bool; } }
    public bool IsArray { get { return _kind == Kind.ARRAY; } }
    public bool IsNull { get { return _kind == Kind.NULL; } }

    public JSONObject() { }

    public JSONObject(string text) : this(text, -2, false, false) { }

    /// <summary>maxDepth, storeExcessLevels and strict are accepted for the call's shape; input is always parsed fully.
    /// Text that is not JSON gives a null object.</summary>
    public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
    {
        if (string.IsNullOrEmpty(text)) return;
        int i = 0;
        try {
            var parsed = Parse(text, ref i);
            SkipWs(text, ref i);
            if (i == text.Length) CopyFrom(parsed);
        } catch (System.FormatException) { } catch (System.IndexOutOfRangeException) { }
    }

    void CopyFrom(JSONObject o)
    {
        _kind = o._kind; _num = o._num; _bool = o._bool; str = o.str; list = o.list; keys = o.keys;
    }

    public JSONObject this[string key] { get { return GetField(key); } }

    public JSONObject this[int index] { get { return list[index]; } }

    public JSONObject GetField(string key)
    {
        if (_kind != Kind.OBJECT) return null;
        int i = keys.IndexOf(key);
        return i < 0 ? null : list[i];
    }

    public void AddField(string key, int value) { Append(key, Number(value)); }

    public void AddField(string key, string value) { Append(key, Str(value)); }

    void Append(string key, JSONObject value)
    {
        if (_kind == Kind.NULL) { _kind = Kind.OBJECT; keys = new List<string>(); list = new List<JSONObject>(); }
        keys.Add(key);
        list.Add(value);
    }

    public void Add(JSONObject value)
    {
        if (_kind == Kind.NULL) { _kind = Kind.ARRAY; list = new List<JSONObject>(); }
        list.Add(value);
    }

    static JSONObject Number(double d) { return new JSONObject { _kind = Kind.NUMBER, _num = d }; }

    static JSONObject Str(string s) { return s == null ? new JSONObject() : new JSONObject { _kind = Kind.STRING, str = s }; }

    static void SkipWs(string s, ref int i)
    {
        while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
    }

    static JSONObject Parse(string s, ref int i)
    {
        SkipWs(s, ref i);
        char c = s[i];
        if (c == '{') {
            var o = new JSONObject { _kind = Kind.OBJECT, keys = new List<string>(), list = new List<JSONObject>() };
            i++; SkipWs(s, ref i);
            if (s[i] == '}') { i++; return o; }
            while (true) {
                SkipWs(s, ref i);
                if (s[i] != '"') throw new System.FormatException();
                o.keys.Add(ParseString(s, ref i));
                SkipWs(s, ref i);
                if (s[i++] != ':') throw new System.FormatException();
                o.list.Add(Parse(s, ref i));
                SkipWs(s, ref i);
                if (s[i] == ',') { i++; continue; }
                if (s[i++] == '}') return o;
                throw new System.FormatException();
            }
        }
        if (c == '[') {
            var a = new JSONObject { _kind = Kind.ARRAY, list = new List<JSONObject>() };
            i++; SkipWs(s, ref i);
            if (s[i] == ']') { i++; return a; }
            while (true) {
                a.list.Add(Parse(s, ref i));
                SkipWs(s, ref i);
                if (s[i] == ',') { i++; continue; }
                if (s[i++] == ']') return a;
                throw new System.FormatException();
            }
        }
        if (c == '"') return Str(ParseString(s, ref i));
        if (Word(s, ref i, "null")) return new JSONObject();
        if (Word(s, ref i, "true")) return new JSONObject { _kind = Kind.BOOL, _bool = true };
        if (Word(s, ref i, "false")) return new JSONObject { _kind = Kind.BOOL };
        int start = i;
        while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
        return Number(double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture));
    }

    static bool Word(string s, ref int i, string w)
    {
        if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
        i += w.Length;
        return true;
    }

    static string ParseString(string s, ref int i)
    {
        var sb = new StringBuilder();
        i++;
        while (s[i] != '"') {
            char c = s[i++];
            if (c != '\\') { sb.Append(c); continue; }
            c = s[i++];
            switch (c) {
                case 'n': sb.Append('\n'); break;
                case 't': sb.Append('\t'); break;
                case 'r': sb.Append('\r'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                default: sb.Append(c); break;
            }
        }
        i++;
        return sb.ToString();
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    void Write(StringBuilder sb)
    {
        switch (_kind) {
            case Kind.STRING: WriteString(sb, str); break;
            case Kind.NUMBER:
                sb.Append(_num == System.Math.Floor(_num) && System.Math.Abs(_num) < 1e15
                    ? ((long)_num).ToString(CultureInfo.InvariantCulture) : _num.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Kind.BOOL: sb.Append(_bool ? "true" : "false"); break;
            case Kind.ARRAY:
            case Kind.OBJECT:
                bool obj = _kind == Kind.OBJECT;
                sb.Append(obj ? '{' : '[');
                for (int i = 0; i < list.Count; i++) {
                    if (i > 0) sb.Append(',');
                    if (obj) { WriteString(sb, keys[i]); sb.Append(':'); }
                    list[i].Write(sb);
                }
                sb.Append(obj ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }

    static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s) {
            switch (c) {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
