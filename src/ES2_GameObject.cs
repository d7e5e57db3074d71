/*
 * Saves a GameObject as the list of its components that have a registered ES2Type, each tagged
 * with that type's hash, and restores them onto an existing or new GameObject. Read looks up each
 * hash again, reuses a component of that type or adds one, and reads the stored data into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class ES2_GameObject : ES2Type
{

    public ES2_GameObject()
        : base(typeof(GameObject)) { }

    public override void Write(object data, ES2Writer writer)
    {
        GameObject go = (GameObject)data;
        Component[] comps = go.GetComponents(typeof(Component));
        List<Component> saveComps = new List<Component>();
        foreach (Component c in comps)
        {
            if (ES2TypeManager.GetES2Type(c.GetType()) != null) { saveComps.Add(c); }
        }
        writer.Write(saveComps.Count);
        foreach (Component c in saveComps)
        {
            ES2Type type = ES2TypeManager.GetES2Type(c.GetType());
            writer.Write(type.hash);
            writer.Write(c);
        }
    }

    public override void Read(ES2Reader reader, object c)
    {
        GameObject go = (GameObject)c;
        int counter = reader.Read<int>();
        for (int i = 0; i < counter; i++)
        {
            ES2Type type = ES2TypeManager.GetES2Type(reader.Read<int>());
            // With two stored components of one type, both records are read into the first one
            // GetComponent finds.
            Component comp = go.GetComponent(type.type);
            if (comp == null) { comp = go.AddComponent(type.type); }
            reader.Read<object>(type, comp);
        }
    }

    public override object Read(ES2Reader reader)
    {
        GameObject go = new GameObject();
        Read(reader, go);
        return go;
    }
}
