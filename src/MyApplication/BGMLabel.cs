/*
 * Maps each BGM label to a file name string and back again. The static constructor fills one
 * dictionary once, before the first call to either method. GetFileName reads that dictionary
 * directly by key. GetLabel searches the same dictionary in reverse by value and returns
 * Label.BGM.INVALID when no value matches.
 */
using System.Collections.Generic;

namespace MyApplication{
public static class BGMLabel
{
	
	/// <summary>
	/// Filled once by the static constructor and never changed afterwards. Keys are labels and
	/// values are file name strings. The same text under two labels would make GetLabel return
	/// whichever pair the enumeration reaches first.
	/// </summary>
	private static readonly Dictionary<Label.BGM,string> filenameArray;
	
	static void CollisionCheck()
	{
		
	}

	/// <summary>
	/// Uses the dictionary indexer, so any label not added in the static constructor throws
	/// KeyNotFoundException instead of returning null or an empty string. Label.BGM.INVALID is one
	/// such label.
	/// </summary>
	public static string GetFileName(Label.BGM filelabel)
	{
		return filenameArray[filelabel];
	}
	
	/// <summary>
	/// Linear scan over every pair with an exact, case-sensitive string compare. For example "SCM2"
	/// returns Label.BGM.SCM2, but "scm2" or "SCM2 " returns INVALID. A null argument also returns
	/// INVALID, because no stored value is null.
	/// </summary>
	public static Label.BGM GetLabel(string str)
	{
		foreach(var pair in filenameArray){
			if(pair.Value == str) return pair.Key;
		}
		return Label.BGM.INVALID;
	}
	
    /// <summary>
    /// Runs once, before the first use of the class. Dictionary.Add throws ArgumentException on a
    /// repeated key, and that would fail type initialization. Every later call to GetFileName or
    /// GetLabel would then throw TypeInitializationException, so each label must appear only once
    /// below.
    /// </summary>
    static BGMLabel()
	{
		Dictionary<Label.BGM,string> array = new Dictionary<Label.BGM,string>();
		
		// Values are stored exactly as written, including spaces, parentheses, hyphens and
		// non-ASCII characters. GetLabel matches only this exact text.
		array.Add (Label.BGM.AQUAIREEUS___GIRL_AND_SUPERGIRL__DELICIOUS_BLUE_MIX_, "bluefinch_-_Girl_and_Supergirl_(Delicious_Blue_Mix)");
		array.Add (Label.BGM.AYASHII03_061201_MUKASHIGATARI_WAV, "ayashii03-061201-mukashigatari-wav");
		array.Add (Label.BGM.AYASHII05_070126_SHISHANONEMURUDOUKUTSU_WAV, "ayashii05-070126-shishanonemurudoukutsu-wav");
		array.Add (Label.BGM.AYASHII08_070630_AYASHIGENASOUNOMISE_WAV, "ayashii08-070630-ayashigenasounomise-wav");
		array.Add (Label.BGM.AYASHII13_080530_TSUMUJIMAGARI_WAV, "ayashii13-080530-tsumujimagari-wav");
		array.Add (Label.BGM.AYASHII17_090602_KAKASHITACHINOTETSUGAKU_MP3, "ayashii17-090602-kakashitachinotetsugaku-mp3");
		array.Add (Label.BGM.AYASHII18_100119_FURIMUITEHAIKENAI_MP3, "ayashii18-100119-furimuitehaikenai-mp3");
		array.Add (Label.BGM.AYASHII23_110124_BUUBUU_MP3, "ayashii23-110124-buubuu-mp3");
		array.Add (Label.BGM.AYASHII26_110921_FUUINNNOTOU_MP3, "ayashii26-110921-fuuinnnotou-mp3");
		array.Add (Label.BGM.AYASHII27_110921_SUISHOUNODOUKUTSU_WAV, "ayashii27-110921-suishounodoukutsu-wav");
		array.Add (Label.BGM.FD_0530, "FD_0530");
		array.Add (Label.BGM.FD_ARRANGE_0808, "FD_arrange_0808");
		array.Add (Label.BGM.HAGESHII07_070217_KAZEGAKIRISAKU_MP3, "hageshii07-070217-kazegakirisaku-mp3");
		array.Add (Label.BGM.HAGESHII09_070421_CHIKARAWODASHIKIRE_WAV, "hageshii09-070421-chikarawodashikire-wav");
		array.Add (Label.BGM.HAGESHII18_090708_KINOKOMONCHAKU_WAV, "hageshii18-090708-kinokomonchaku-wav");
		array.Add (Label.BGM.HAGESHII25_100511_MAJYUUGEKITAI_WAV, "hageshii25-100511-majyuugekitai-wav");
		array.Add (Label.BGM.HAGESHII46_121031_JAAKUNAKOKORO_MP3, "hageshii46-121031-jaakunakokoro-mp3");
		array.Add (Label.BGM.KANASHII05_070112_TOWANINEMURU_WAV, "kanashii05-070112-towaninemuru-wav");
		array.Add (Label.BGM.KANASHII12_080323_KIETAIHOSHI_WAV, "kanashii12-080323-kietaihoshi-wav");
		array.Add (Label.BGM.KANASHII13_090228_TENNWOTSUTAUSHIZUKU_WAV, "kanashii13-090228-tennwotsutaushizuku-wav");
		array.Add (Label.BGM.KANASHII15_100315_HYOUGAHENOMICHI_WAV, "kanashii15-100315-hyougahenomichi-wav");
		array.Add (Label.BGM.KANASHII18_100910_YUMENONAKADETOBIOKIRU_MP3, "kanashii18-100910-yumenonakadetobiokiru-mp3");
		array.Add (Label.BGM.KARSTENHOLYMOLY___AVE_MARIA, "Hollowvane_-_Ave_Maria");
		array.Add (Label.BGM.KTHUGHA___COVENTRY_CAROL__LULLY_LULLAY_, "mirelark_-_Coventry_Carol_(Lully_Lullay)");
		array.Add (Label.BGM.KTHUGHA___KYRIE_ELEISON__FULL_CHOIR_, "mirelark_-_Kyrie_Eleison_(full_choir)");
		array.Add (Label.BGM.LOVESHADOW___MELTING_INTO_ONE, "Dimglow_-_Melting_Into_One");
		array.Add (Label.BGM.RAMBLINGLIBRARIAN___CHRISTMAS_BELLS___CLASSICAL_VERSION, "quietarchivist_-_Christmas_Bells_-_Classical_Version");
		array.Add (Label.BGM.ROCAVACO___KYRIE_ELEISON_IN_CHURCH, "tomavelo_-_Kyrie_Eleison_in_Church");
		array.Add (Label.BGM.SACKJO22___NON_MI_RICORDO, "PennRo17_-_Non_Mi_Ricordo");
		array.Add (Label.BGM.SMILING_CYNIC_I_TOLD_YOU, "quiet-hermit_i-told-you");
		array.Add (Label.BGM.SMILING_CYNIC_IF_IT_WAS_NOW, "quiet-hermit_if-it-was-now");
		array.Add (Label.BGM.SNOWFLAKE___PERSEPHONE, "frostpetal_-_Persephone");
		array.Add (Label.BGM.TANOSHII04_070331_DEMASHITAITTOUSHOU_WAV, "tanoshii04-070331-demashitaittoushou-wav");
		array.Add (Label.BGM.TANOSHII25_130206_MOKUMOKUMOKUNEN_MP3, "tanoshii25-130206-mokumokumokunen-mp3");
		array.Add (Label.BGM.VJ_MEMES___LIFE_WORLD, "MC_Driftwood_-_Life-World");
		array.Add (Label.BGM.YASASHII04_070324_RENGAJIKINOMACHINAMI_WAV, "yasashii04-070324-rengajikinomachinami-wav");
		array.Add (Label.BGM.YASASHII05_070512_NONBIRIMARUTAGOYA_WAV, "yasashii05-070512-nonbirimarutagoya-wav");
		array.Add (Label.BGM.YASASHII09_090923_YORUTOKOORINOMURA_WAV, "yasashii09-090923-yorutokoorinomura-wav");
		array.Add (Label.BGM.YASASHII12_110921_HANAYAKANAOUKYUU_MP3, "yasashii12-110921-hanayakanaoukyuu-mp3");
		array.Add (Label.BGM.YASASHII17_130206_ISHIBUMIGANOZONDAKISETSU_MP3, "yasashii17-130206-ishibumiganozondakisetsu-mp3");
		array.Add (Label.BGM.女中のテーマ, "女中のテーマ");
		array.Add (Label.BGM.女中のテーマピアノソロ, "女中のテーマピアノソロ");
		array.Add (Label.BGM.雨_めろ_, "雨（めろ）");
		array.Add (Label.BGM.雷雨, "雷雨");
		array.Add (Label.BGM.風の音, "風の音");
		array.Add (Label.BGM._10_END_OF_STORY___ひとつの記憶__, "10.End of story - ひとつの記憶 -");
		array.Add (Label.BGM._2_THE_VOICE_OF_FAIRY_TSUTANAIMIX__1, "2_The Voice of Fairy(tsutanaiMIX) 1");
		array.Add (Label.BGM._2_THE_VOICE_OF_FAIRY_TSUTANAIMIX_, "2_The Voice of Fairy(tsutanaiMIX)");
		array.Add (Label.BGM._4_MAYBE_IT_S_NOT_QUIET__1, "4_Maybe It's Not(QUIET) 1");
		array.Add (Label.BGM._4_MAYBE_IT_S_NOT_QUIET_, "4_Maybe It's Not(QUIET)");
		array.Add (Label.BGM._5_7_DAYS_IN_SUNSHINE__CORNFIELD_LOVE_, "5-7 Days in Sunshine (Cornfield Love)");
		array.Add (Label.BGM.DESOLATE, "Desolate");
		array.Add (Label.BGM.GISELLE, "Giselle");
		array.Add (Label.BGM.GISELLE_INST, "Giselle_inst");
		array.Add (Label.BGM.M_6, "M-6");
		array.Add (Label.BGM.REENCARNACAO__INST, "Reencarnacao_ inst");
		array.Add (Label.BGM.SCM1, "SCM1");
		array.Add (Label.BGM.SCM2, "SCM2");
		array.Add (Label.BGM.SCM3, "SCM3");
		array.Add (Label.BGM.SCM4, "SCM4");
		array.Add (Label.BGM.SPACE_ATMOSPHERIC_10, "Space_Atmospheric_10");
		array.Add (Label.BGM.TWILIGHT, "Twilight");
		array.Add (Label.BGM.TWILIGHT_INST, "Twilight_inst");
		array.Add (Label.BGM.ルチオレ, "ルチオレ");

		// The table is built in a local and assigned to the readonly field only after every entry
		// has been added.
		filenameArray = array;
	}
}
}
