/*
 * Converts between a path-keyed dictionary of Item and JSON by wrapping the items in a
 * serializable list, since JsonUtility does not serialize dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct ItemContainer
{
    public List<Item> songs;

    public ItemContainer(List<Item> _dataList)
    {
        songs = _dataList;
    }

    public static string JsonEncode(Dictionary<string, Item> songList) {
        List<Item> listSongs = new List<Item>();
        foreach(Item item in songList.Values) {
            listSongs.Add(item);
        }
		return JsonUtility.ToJson(new ItemContainer(listSongs));
    }

    public static Dictionary<string, Item> JsonDecode(string json) {

        Dictionary<string, Item> songList = new Dictionary<string, Item>();

        ItemContainer container = JsonUtility.FromJson<ItemContainer>(json);
        // A missing or null songs list yields an empty dictionary; two items with the same path
        // make Dictionary.Add throw.
        if(container.songs != null) {
            foreach (Item item in container.songs) {
                songList.Add(item.path, item);
            }
        }
                
        return songList;
    }
  
}
