/*
 * Groups one save slot's three byte lists: game data, info and image.
 */
using System.Collections.Generic;

public class VitaSaveEntry
{
    public virtual List<byte> saveData
    {
        get; set;
    }

    public virtual List<byte> saveInfo
    {
        get; set;
    }

    public virtual List<byte> saveImage
    {
        get; set;
    }
    
}
