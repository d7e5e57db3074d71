using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
    public class ArtGalleryDataManager : SingletonMonoBehaviour<ArtGalleryDataManager>
    {
        public enum TabGroupID
        {
            HONPEN   = 0,
            ANOTHER  = 1,
            REIN     = 2,
            ILLUSTRATIONS  = 3, 
            NUM      = 4,
        }

        //CSVファイルのテキストアセット
        public TextAsset[] csv_files;

        //ギャラリー
        public class ArtGalleryData
        {
            public TabGroupID tab_group_id;
            public string thumb_name;

            public string GetDirName()
            {
                switch( tab_group_id )
                {
                    case TabGroupID.HONPEN:
                        return "data/art_gallery/Fata_Morgana/jpg";
                    case TabGroupID.ANOTHER:
                        return "data/art_gallery/Requiem_for_Innocence/jpg";
                    case TabGroupID.REIN:
                        return "data/bgimage";
                    case TabGroupID.ILLUSTRATIONS:
                        return "data/art_gallery/Illustrations/jpg";
                    default:
                        return "";
                }
            }


            public string GetThumbDirName()
            {
                switch( tab_group_id )
                {
                    case TabGroupID.HONPEN:
                        return "data/art_gallery/Fata_Morgana/thumb";
                    case TabGroupID.ANOTHER:
                        return "data/art_gallery/Requiem_for_Innocence/thumb";
                    case TabGroupID.REIN:
                        return "data/art_gallery/Reincarnation/thumb";
                    case TabGroupID.ILLUSTRATIONS:
                        return "data/art_gallery/Illustrations/thumb";
                    default:
                        return "";
                }
            }

            public string[] image_file_name = new string[8];
        }

        protected override void Awake()
        {
            for ( int i = 0; i < data_arrays.Length; i++ )
            {
                data_arrays[i] = new List<ArtGalleryData>();
            }

            base.Awake();

            foreach( TextAsset file in csv_files )
            {
                csv_array.Add( file.name, new CsvParser( file ) );
            }

            for (int i = 1; i < csv_array["ArtGalleryData"].getRowNum(); i++)
            {

                ArtGalleryData data = new ArtGalleryData();
                data.tab_group_id = (TabGroupID)int.Parse( csv_array["ArtGalleryData"].getValue( i , 0 ) );
                data.thumb_name   = csv_array["ArtGalleryData"].getValue( i , 1 );

                for( int j = 0; j < data.image_file_name.Length; j++ )
                {
                    data.image_file_name[j] = csv_array["ArtGalleryData"].getValue( i , j + 2 );
                }

                data_arrays[(int)data.tab_group_id].Add(data);
            }
        }

        void Update()
        {
            
        }

        private Dictionary<string ,CsvParser> csv_array = new Dictionary<string, CsvParser>();

        public List<ArtGalleryData> GetDataArray( TabGroupID tab_group )
        {
            return data_arrays[(int)tab_group];
        }

        private List<ArtGalleryData> [] data_arrays = new List<ArtGalleryData>[ (int)TabGroupID.NUM ];
    }
}
