using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// Dictionary kept apart from Dictionary, as the AOT compiler for devices needs.
/// </summary>
public class DictionaryFixed<TKey, TValue> : Dictionary<TKey, TValue>
{
}

/// <summary>
/// An int kept encrypted: in memory with a key of its own, in saves with a key of the member it is saved as
/// (PintHelper's member names), so that a value copied to another member does not read back.
/// </summary>
public struct pint
{
    private static readonly System.Random random = new System.Random();
    private int encrypted;
    private int key;

    public pint(int value)
    {
        key = random.Next();
        encrypted = value ^ key;
    }

    public int GetValue()
    {
        return encrypted ^ key;
    }

    public static implicit operator int(pint value)
    {
        return value.GetValue();
    }

    public static implicit operator pint(int value)
    {
        return new pint(value);
    }

    public string EncryptForSave()
    {
        return (GetValue() ^ PintHelper.GetSaveKey()).ToString("x8");
    }

    public static pint Parse(JSONValue value)
    {
        if (value == null || value.Type != JSONValueType.String)
            return new pint(0);
        return new pint(Convert.ToInt32(value.Str, 16) ^ PintHelper.GetSaveKey());
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}

public static class PintHelper
{
    private static readonly List<string> memberNames = new List<string>();

    public static void PushMemberName(string name)
    {
        memberNames.Add(name);
    }

    public static void PopMemberName()
    {
        memberNames.RemoveAt(memberNames.Count - 1);
    }

    /// <summary>
    /// A key from the path of member names, the same in every run (FNV-1a).
    /// </summary>
    public static int GetSaveKey()
    {
        uint hash = 2166136261;
        foreach (var c in string.Join(".", memberNames))
            hash = (hash ^ c) * 16777619;
        return (int)hash;
    }
}
