/*
 * Serializes two save containers: an entry made of three byte lists (save data, save info and save
 * image) and a page of twenty entries, entry0 through entry19. Each Read(reader, c) fills the
 * fields in exactly the order Write emitted them, because values are taken back by position.
 * Adding or reordering a field changes the stored layout. Read(reader) creates a fresh object and
 * hands it to the in-place overload.
 */
using UnityEngine;

public class ES2UserType_VitaSaveEntry : ES2Type {

   public override void Write(object obj, ES2Writer writer) {
      VitaSaveEntry data = (VitaSaveEntry)obj;
      writer.Write(data.saveData);
      writer.Write(data.saveInfo);
      writer.Write(data.saveImage);
   }

   public override object Read(ES2Reader reader) {
      VitaSaveEntry instance = new VitaSaveEntry();
      Read(reader, instance);
      return instance;
   }

   public override void Read(ES2Reader reader, object c) {
      VitaSaveEntry instance = (VitaSaveEntry)c;
      // Each field gets the list returned by the reader; the entry's previous lists are replaced,
      // not merged.
      instance.saveData = reader.ReadList<byte>();
      instance.saveInfo = reader.ReadList<byte>();
      instance.saveImage = reader.ReadList<byte>();
   }

   public ES2UserType_VitaSaveEntry()
    : base(typeof(VitaSaveEntry)) { }
}
public class ES2UserType_VitaSavePage : ES2Type {

  public override void Write(object obj, ES2Writer writer) {
      VitaSavePage data = (VitaSavePage)obj;
      // Entries are written one after another, so a page's layout is twenty entry layouts in index
      // order.
      writer.Write(data.entry0);
      writer.Write(data.entry1);
      writer.Write(data.entry2);
      writer.Write(data.entry3);
      writer.Write(data.entry4);
      writer.Write(data.entry5);
      writer.Write(data.entry6);
      writer.Write(data.entry7);
      writer.Write(data.entry8);
      writer.Write(data.entry9);
      writer.Write(data.entry10);
      writer.Write(data.entry11);
      writer.Write(data.entry12);
      writer.Write(data.entry13);
      writer.Write(data.entry14);
      writer.Write(data.entry15);
      writer.Write(data.entry16);
      writer.Write(data.entry17);
      writer.Write(data.entry18);
      writer.Write(data.entry19);
   }

   public override object Read(ES2Reader reader) {
      VitaSavePage instance = new VitaSavePage();
      Read(reader, instance);
      return instance;
   }

   public override void Read(ES2Reader reader, object c) {
      VitaSavePage instance = (VitaSavePage)c;
      // Reading assigns all twenty entry fields from the stream, in the same index order as Write.
      instance.entry0 = reader.Read<VitaSaveEntry>();
      instance.entry1 = reader.Read<VitaSaveEntry>();
      instance.entry2 = reader.Read<VitaSaveEntry>();
      instance.entry3 = reader.Read<VitaSaveEntry>();
      instance.entry4 = reader.Read<VitaSaveEntry>();
      instance.entry5 = reader.Read<VitaSaveEntry>();
      instance.entry6 = reader.Read<VitaSaveEntry>();
      instance.entry7 = reader.Read<VitaSaveEntry>();
      instance.entry8 = reader.Read<VitaSaveEntry>();
      instance.entry9 = reader.Read<VitaSaveEntry>();
      instance.entry10 = reader.Read<VitaSaveEntry>();
      instance.entry11 = reader.Read<VitaSaveEntry>();
      instance.entry12 = reader.Read<VitaSaveEntry>();
      instance.entry13 = reader.Read<VitaSaveEntry>();
      instance.entry14 = reader.Read<VitaSaveEntry>();
      instance.entry15 = reader.Read<VitaSaveEntry>();
      instance.entry16 = reader.Read<VitaSaveEntry>();
      instance.entry17 = reader.Read<VitaSaveEntry>();
      instance.entry18 = reader.Read<VitaSaveEntry>();
      instance.entry19 = reader.Read<VitaSaveEntry>();
   }

   public ES2UserType_VitaSavePage()
    : base(typeof(VitaSavePage)) { }
}
