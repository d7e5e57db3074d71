/*
 * Saves and restores five style settings of a UI Text: alignment, horizontal and vertical
 * overflow, font style and hide flags. Write and Read(reader, c) must keep the same order, because
 * the values are read back by position with no names.
 */
using UnityEngine;
using UnityEngine.UI;

public class ES2UserType_UnityEngineUIText : ES2Type {

   public override void Write(object obj, ES2Writer writer) {
      Text data = (Text)obj;
      writer.Write(data.alignment);
      writer.Write(data.horizontalOverflow);
      writer.Write(data.verticalOverflow);
      writer.Write(data.fontStyle);
      writer.Write(data.hideFlags);

   }

   public override object Read(ES2Reader reader) {
      UnityEngine.UI.Text instance = ES2Type.GetOrCreate<UnityEngine.UI.Text>();
      Read(reader, instance);
      return instance;
   }

   /// <summary>
   /// Fills an existing Text in place; its string and font are not stored.
   /// </summary>
   public override void Read(ES2Reader reader, object c) {
      UnityEngine.UI.Text instance = (UnityEngine.UI.Text)c;
      instance.alignment = reader.Read<TextAnchor>();
      instance.horizontalOverflow = reader.Read<HorizontalWrapMode>();
      instance.verticalOverflow = reader.Read<VerticalWrapMode>();
      instance.fontStyle = reader.Read<FontStyle>();
      instance.hideFlags = reader.Read<HideFlags>();

   }

   public ES2UserType_UnityEngineUIText()
    : base(typeof(UnityEngine.UI.Text)) { }
}
