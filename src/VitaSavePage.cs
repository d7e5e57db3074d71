/*
 * Holds one page of 20 save entries, reachable both as properties entry0 to entry19, which
 * ConsoleSaveManager fills when loading, and as the indexedEntries array used for lookups by
 * number. Keys are save-path strings: the trailing number picks the entry, and saveImage, saveInfo
 * or neither picks which byte list is read or written. Initialize must run before any key lookup,
 * since the array exists only after it.
 */
using System.Collections.Generic;

public class VitaSavePage
{
    public virtual VitaSaveEntry entry0
    {
        get; set;
    }
    public virtual VitaSaveEntry entry1
    {
        get; set;
    }
    public virtual VitaSaveEntry entry2
    {
        get; set;
    }
    public virtual VitaSaveEntry entry3
    {
        get; set;
    }
    public virtual VitaSaveEntry entry4
    {
        get; set;
    }
    public virtual VitaSaveEntry entry5
    {
        get; set;
    }
    public virtual VitaSaveEntry entry6
    {
        get; set;
    }
    public virtual VitaSaveEntry entry7
    {
        get; set;
    }

    public virtual VitaSaveEntry entry8
    {
        get; set;
    }
    public virtual VitaSaveEntry entry9
    {
        get; set;
    }
    public virtual VitaSaveEntry entry10
    {
        get; set;
    }
    public virtual VitaSaveEntry entry11
    {
        get; set;
    }
    public virtual VitaSaveEntry entry12
    {
        get; set;
    }

    public virtual VitaSaveEntry entry13
    {
        get; set;
    }
    public virtual VitaSaveEntry entry14
    {
        get; set;
    }
    public virtual VitaSaveEntry entry15
    {
        get; set;
    }
    public virtual VitaSaveEntry entry16
    {
        get; set;
    }
    public virtual VitaSaveEntry entry17
    {
        get; set;
    }

    public virtual VitaSaveEntry entry18
    {
        get; set;
    }
    public virtual VitaSaveEntry entry19
    {
        get; set;
    }

    //accesor
    public VitaSaveEntry[] indexedEntries;


    /// <summary>
    /// Without indexesOnly, creates 20 fresh entries with empty lists. With indexesOnly, keeps the
    /// entry properties as set from outside and only rebuilds indexedEntries so they become
    /// reachable by index.
    /// </summary>
    public void Initialize(bool indexesOnly=false)
    {

        if (!indexesOnly)
        {
            entry0 = new VitaSaveEntry();
            entry1 = new VitaSaveEntry();
            entry2 = new VitaSaveEntry();
            entry3 = new VitaSaveEntry();
            entry4 = new VitaSaveEntry();
            entry5 = new VitaSaveEntry();
            entry6 = new VitaSaveEntry();
            entry7 = new VitaSaveEntry();
            entry8 = new VitaSaveEntry();
            entry9 = new VitaSaveEntry();
            entry10 = new VitaSaveEntry();
            entry11 = new VitaSaveEntry();
            entry12 = new VitaSaveEntry();
            entry13 = new VitaSaveEntry();
            entry14 = new VitaSaveEntry();
            entry15 = new VitaSaveEntry();
            entry16 = new VitaSaveEntry();
            entry17 = new VitaSaveEntry();
            entry18 = new VitaSaveEntry();
            entry19 = new VitaSaveEntry();
        }
        
        // The array holds the same entry objects as the properties, so changes through one show
        // through the other until a property is reassigned.
        indexedEntries = new VitaSaveEntry[20];

 
        indexedEntries[0] = entry0;
        indexedEntries[1] = entry1;
        indexedEntries[2] = entry2;
        indexedEntries[3] = entry3;
        indexedEntries[4] = entry4;
        indexedEntries[5] = entry5;
        indexedEntries[6] = entry6;
        indexedEntries[7] = entry7;
        indexedEntries[8] = entry8;
        indexedEntries[9] = entry9;

        indexedEntries[10] = entry10;
        indexedEntries[11] = entry11;
        indexedEntries[12] = entry12;
        indexedEntries[13] = entry13;
        indexedEntries[14] = entry14;
        indexedEntries[15] = entry15;
        indexedEntries[16] = entry16;
        indexedEntries[17] = entry17;
        indexedEntries[18] = entry18;
        indexedEntries[19] = entry19;

        if (!indexesOnly)
        {
            // SetValue clears and appends to these lists without a null check, so they must exist.
            for (int i = 0; i < 20; i++)
            {
                indexedEntries[i].saveData = new List<byte>();
                indexedEntries[i].saveImage = new List<byte>();
                indexedEntries[i].saveInfo = new List<byte>();
            }
        }
        
    }

    /// <summary>
    /// Strips the save directory and markers, parses the rest and subtracts 20 until below 20: 47
    /// becomes entry 7, while ConsoleSaveManager takes page 47 / 20 = 2. A negative number is
    /// returned unchanged, and non-numeric text makes int.Parse throw.
    /// </summary>
    int GetLocalIndexFromString(string key)
    {
        int index = int.Parse(key.Replace(MyApplication.NovelSceneMain.GetSaveDirName(), "").Replace("/saveImage", "").Replace("/saveInfo", "").Replace("/save", ""));
        while (index >= 20)
        {
            index -= 20;
        }
        return index;
    }
    
    /// <summary>
    /// An entry counts as present only when the chosen list has more than one byte. saveImage is
    /// tested before saveInfo, and any other key means saveData.
    /// </summary>
    public bool ContainsKey(string keyCheck)
    {

        if (keyCheck.Contains("saveImage"))
        {
            return (indexedEntries[GetLocalIndexFromString(keyCheck)] != null && indexedEntries[GetLocalIndexFromString(keyCheck)].saveImage.Count > 1);
        }
        else if (keyCheck.Contains("saveInfo"))
        {
            return (indexedEntries[GetLocalIndexFromString(keyCheck)] != null && indexedEntries[GetLocalIndexFromString(keyCheck)].saveInfo.Count > 1);
        }
        else
        {

            return (indexedEntries[GetLocalIndexFromString(keyCheck)] != null && indexedEntries[GetLocalIndexFromString(keyCheck)].saveData.Count > 1);
        }
    }

    /// <summary>
    /// Returns a copy of the chosen list via ToArray, or null under the same more-than-one-byte
    /// rule as ContainsKey.
    /// </summary>
    public byte[] GetValue(string inKey)
    {

        if (inKey.Contains("saveImage"))
        {
            if (indexedEntries[GetLocalIndexFromString(inKey)] != null && indexedEntries[GetLocalIndexFromString(inKey)].saveImage.Count > 1)
            {
                return indexedEntries[GetLocalIndexFromString(inKey)].saveImage.ToArray();
            } 
        }
        else if (inKey.Contains("saveInfo"))
        {
            
            if (indexedEntries[GetLocalIndexFromString(inKey)] != null && indexedEntries[GetLocalIndexFromString(inKey)].saveInfo.Count > 1)
            {
                return indexedEntries[GetLocalIndexFromString(inKey)].saveInfo.ToArray();
            }
        }

        else
        {
            if (indexedEntries[GetLocalIndexFromString(inKey)] != null && indexedEntries[GetLocalIndexFromString(inKey)].saveData.Count > 1)
            {
                return indexedEntries[GetLocalIndexFromString(inKey)].saveData.ToArray();
            }
        }

        return null;
    }

    /// <summary>
    /// Replaces the chosen list's contents, and null just empties it; the entry must exist with
    /// non-null lists.
    /// </summary>
    public void SetValue(string inKey, byte[] inBytes)
    {

        if (inKey.Contains("saveImage"))
        {
            indexedEntries[GetLocalIndexFromString(inKey)].saveImage.Clear();
            if (inBytes != null)
            {
                indexedEntries[GetLocalIndexFromString(inKey)].saveImage.AddRange( inBytes);
            }
        }
        else if (inKey.Contains("saveInfo"))
        {
            indexedEntries[GetLocalIndexFromString(inKey)].saveInfo.Clear();
            if (inBytes != null)
            {
                indexedEntries[GetLocalIndexFromString(inKey)].saveInfo.AddRange(inBytes);
            }
        }

        else
        {
            indexedEntries[GetLocalIndexFromString(inKey)].saveData.Clear();
            if (inBytes != null)
            {
                indexedEntries[GetLocalIndexFromString(inKey)].saveData.AddRange(inBytes);
            }
        }


    }

}
