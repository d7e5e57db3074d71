using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
    public class ConcertHallDataManager : SingletonMonoBehaviour<ConcertHallDataManager>
    {
        //CSVファイルのテキストアセット
        public TextAsset[] csv_files;

        public class ConcertHallData
        {
            public string lyric_filename;
            public string bgm_file_name;
            public string[] disp_text;
        }

        protected override void Awake()
        {
            base.Awake();

            foreach( TextAsset file in csv_files )
            {
                csv_array.Add( file.name, new CsvParser( file ) );
            }

            string csv_name = "ConcertHallData";
            csv_name        = "ConcertHallData_Seventh";

            for ( int i = 1; i < csv_array[csv_name].getRowNum(); i++ )
            {
                ConcertHallData data = new ConcertHallData();
                data.disp_text = new string[(int)defs.LangIndex.NUM];

                data.lyric_filename = csv_array[csv_name].getValue( i, 1 );
                data.bgm_file_name  = csv_array[csv_name].getValue( i, 0 );

                for (int j = 0; j < (int)defs.LangIndex.NUM; j++)
                {
                    if( j + 2 >= csv_array[csv_name].getColNum() )
                    {
                        data.disp_text[j] = csv_array[csv_name].getValue( i , 3 ); 
                    }
                    else
                    { 
                        data.disp_text[j] = csv_array[csv_name].getValue( i , 2 + j ); 
                    }
                }

                data_array.Add( data );
            }
        }

        void Update()
        {
            
        }

        private Dictionary<string ,CsvParser> csv_array = new Dictionary<string, CsvParser>();
    
        private List<ConcertHallData> data_array = new List<ConcertHallData>();

        public  List<ConcertHallData> GetDataArray()
        {
            return data_array;
        }
    }
}
