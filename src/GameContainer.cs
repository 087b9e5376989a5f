/*
 * Stores per-stage block generation settings. TContainer wraps a list in an object because
 * JsonUtility cannot serialize a bare list. GAME_CONFIG_RAW flattens each GAME_CONFIG array into a
 * comma-joined string for that JSON and parses it back. CreateConfig fills the static
 * GAME_CONFIG.config from the remote Phases string, falling back to eight built-in stages when
 * parsing yields nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public struct TContainer<T>
{
	public List<T> data; 
	public TContainer(List<T> _dataList)
	{
		data = _dataList;
	}
	/// <summary>
	/// Produces an object with one data field holding the list, the shape JsonDecode reads back.
	/// </summary>
	public static string JsonEncode(List<T> _dataList)
	{
		TContainer<T> toEncode = new TContainer<T>(_dataList);
		return JsonUtility.ToJson(toEncode);
	}
	
	
	public static List<T> JsonDecode(string json)
	{
		// Returns the decoded wrapper's list; invalid JSON makes JsonUtility throw, which FromJson
		// catches.
		return JsonUtility.FromJson<TContainer<T>>(json).data;
	}
}

/// <summary>
/// Every field is a string so the arrays travel as text, such as 4,5,6,7 for a length array.
/// </summary>
[System.Serializable]
public struct GAME_CONFIG_RAW {
	public string type;
	public string length;
	public string blockSize;
	public string distanceVertical;
	public string distanceHorizontal;
	public string probabilityMoving;
    public static string ToJson(List<GAME_CONFIG> _dataList)
    {
        List<GAME_CONFIG_RAW> _dataSerializableList = new List<GAME_CONFIG_RAW>();

        foreach (var _dataItem in _dataList)
        {
            // Floats use the invariant culture, so the decimal mark is a period and never clashes
            // with the comma separator. Ints use the default ToString.
            var _data_serializable = new GAME_CONFIG_RAW()
            {
                type = _dataItem.type.ToString(),
                length = string.Join(",",_dataItem.length.Select(p => p.ToString()).ToArray()),
                blockSize = string.Join(",", _dataItem.blockSize.Select(p => p.ToString(CultureInfo.InvariantCulture)).ToArray()),
                distanceVertical = string.Join(",", _dataItem.distanceVertical.Select(p => p.ToString(CultureInfo.InvariantCulture)).ToArray()),
                distanceHorizontal = string.Join(",", _dataItem.distanceHorizontal.Select(p => p.ToString(CultureInfo.InvariantCulture)).ToArray()),
                probabilityMoving = string.Join(",", _dataItem.probabilityMoving.Select(p => p.ToString()).ToArray())
            };

            _dataSerializableList.Add(_data_serializable);
        }

        return TContainer<GAME_CONFIG_RAW>.JsonEncode(_dataSerializableList);
    }

    public static List<GAME_CONFIG> FromJson(string data)
    {
        List<GAME_CONFIG> _retList = new List<GAME_CONFIG>();

        // All or nothing: one bad entry, such as an unknown stage name, an empty field or a
        // non-number, throws, the error is logged and the whole list is cleared.
        try
        {
            var _rawList = TContainer<GAME_CONFIG_RAW>.JsonDecode(data);
            foreach (var _dataItem in _rawList)
            {
                // Stage names must match GAME_STAGE members exactly, as ToJson writes them. Each
                // array field is split on commas, so an empty string yields one empty item that
                // fails to parse.
                GAME_CONFIG _config = new GAME_CONFIG
                (
                    (GAME_STAGE)System.Enum.Parse(typeof(GAME_STAGE), _dataItem.type),
                    System.Array.ConvertAll(_dataItem.length.Split(','), p => int.Parse(p)),
                    System.Array.ConvertAll(_dataItem.blockSize.Split(','), p => float.Parse(p, CultureInfo.InvariantCulture)),
                    System.Array.ConvertAll(_dataItem.distanceVertical.Split(','), p => float.Parse(p, CultureInfo.InvariantCulture)),
                    System.Array.ConvertAll(_dataItem.distanceHorizontal.Split(','), p => float.Parse(p, CultureInfo.InvariantCulture)),
                    System.Array.ConvertAll(_dataItem.probabilityMoving.Split(','), p => int.Parse(p))
                );
                _retList.Add(_config);
            }
        }
        catch(System.Exception e)
        {
            Debug.Log(e.ToString());
            _retList.Clear();
        }

        return _retList;
    }
}

/// <summary>
/// One stage's generation settings; the arrays are parallel, and in the defaults each holds four
/// values.
/// </summary>
public class GAME_CONFIG
{
    /// <summary>
    /// Starts empty and holds the stage list after CreateConfig runs.
    /// </summary>
    public static List<GAME_CONFIG> config = new List<GAME_CONFIG>();

    public GAME_STAGE type;
    public int[] length;
    public int[] probabilityMoving = new int[]{ 0, 20, 50, 70 };
    public float[] distanceVertical;
    public float[] distanceHorizontal;
    public float[] blockSize;

    public GAME_CONFIG(GAME_STAGE type, int[] length, float[] blockSize, float[] distanceVertical, float[] distanceHorizontal, int[] probabilityMoving)
    {
        this.type = type;
        this.length = length;
        this.distanceVertical = distanceVertical;
        this.distanceHorizontal = distanceHorizontal;
        this.blockSize = blockSize;
        this.probabilityMoving = probabilityMoving;
    }

    public static void CreateConfig()
    {
        // The remote Phases JSON is tried first; any parse failure comes back as an empty list.
        config = GAME_CONFIG_RAW.FromJson(RemoteCfg.GetString(RemoteCfg.Key.Phases));

        //invalid base phases from remote stting
        if (config.Count == 0)
        {
            // Built-in fallback of eight stages. Normal, for example, has lengths 4 to 7 and
            // horizontal distances 6 to 12.
            List<GAME_CONFIG> _configDatas = new List<GAME_CONFIG>();
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.Normal,       new int[] { 4, 5, 6, 7 }, new float[] { 1f, 1f, 1f, 1f }, new float[] { 8f, 8f, 8f, 8f }, new float[] { 6f, 8f, 10f, 12f},  new int[] { 0, 20, 50, 70 }));
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.Stretch,      new int[] { 4, 5, 6, 7 }, new float[] { 1f, 1f, 1f, 1f }, new float[] { 8f, 8f, 8f, 8f }, new float[] { 11f, 14f, 17f, 20f },  new int[] { 0, 0, 0, 0 }));
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.Timing,       new int[] { 4, 5, 6, 7 }, new float[] { 1f, 1f, 1f, 1f }, new float[] { 8f, 8f, 8f, 8f }, new float[] { 9f, 12f, 15f, 18f},  new int[] { 0, 20, 50, 70 }));
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.NonStop,      new int[] { 4, 5, 6, 7 }, new float[] { 1f, 1f, 1f, 1f }, new float[] { 8f, 8f, 8f, 8f }, new float[] { 10f, 12f, 14f, 16f }, new int[] { 0, 20, 50, 70 }));
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.Aiming,       new int[] { 4, 5, 6, 7 }, new float[] { 0.8f, 0.7f, 0.6f, 0.5f }, new float[] { 8f, 8f, 8f, 8f }, new float[] { 10f, 12f, 14f, 16f }, new int[] { 0, 20, 50, 70 }));
            // Relax uses size 3 blocks, zero horizontal distance and no moving chance.
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.Relax,        new int[] { 3, 4, 5, 6 }, new float[] { 3, 3, 3, 3 }, new float[] { 8f, 8f, 8f, 8f }, new float[] { 0, 0, 0, 0 }, new int[] { 0, 0, 0, 0 }));
            // HyperJump triples the vertical distance, from 8 to 24.
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.HyperJump,    new int[] { 4, 5, 6, 7 }, new float[] { 1f, 1f, 1f, 1f }, new float[] { 24f, 24f, 24f, 24f }, new float[] { 9f, 11f, 13f, 15f }, new int[] { 0, 20, 50, 70 }));
            // Switching is the only default stage with lengths 2, 4, 6 and 8.
            _configDatas.Add(new GAME_CONFIG(GAME_STAGE.Switching,    new int[] { 2, 4, 6, 8 }, new float[] { 1f, 1f, 1f, 1f }, new float[] { 8f, 8f, 8f, 8f }, new float[] { 9f, 12f, 15f, 18f},  new int[] { 0, 20, 50, 70 }));
            config = _configDatas;
        }
    }
}
