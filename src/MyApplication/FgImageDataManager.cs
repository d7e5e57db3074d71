/*
 * Loads image width and height tables from CSV text assets at startup and answers size lookups by
 * file name, with separate tables for foreground and background images. Every CSV asset is parsed
 * into a CsvParser keyed by its asset name. The sheets named "fgimage_size_info" and
 * "bgimage_size_info" must both be among them, or Awake throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
    public class FgImageDataManager : SingletonMonoBehaviour<FgImageDataManager>
    {

        public TextAsset[]                  csv_files;
        private Dictionary<string, CsvParser> csv_array
            = new Dictionary<string, CsvParser>();

        /// <summary>
        /// Filled once in Awake and only read afterwards.
        /// </summary>
        private Dictionary<string, ImageInfo> fg_image_data_array;
        private Dictionary<string, ImageInfo> bg_image_data_array;

        public class ImageInfo
        {
            public float width;
            public float height;
        }

        protected override void Awake()
        {
            base.Awake();

            foreach(TextAsset csv_file in csv_files)
            {
                // Asset names must be unique, since Dictionary.Add throws on a repeated key.
                csv_array.Add(csv_file.name, new CsvParser(csv_file));
            }

            // fgimage
            fg_image_data_array = new Dictionary<string, ImageInfo>();
            bg_image_data_array = new Dictionary<string, ImageInfo>();
            // Reads from row 0, so the sheet has no header row. The columns are file name, width
            // and height, with sizes parsed as integers and stored as floats.
            for(int row = 0; row < csv_array["fgimage_size_info"].getRowNum(); ++row)
            {
                ImageInfo     info     = new ImageInfo();
                string filename = csv_array["fgimage_size_info"].getValue(row, 0);
                info.width  = int.Parse(csv_array["fgimage_size_info"].getValue(row, 1));
                info.height = int.Parse(csv_array["fgimage_size_info"].getValue(row, 2));

                // A repeated foreground file name throws here, whereas the background table keeps
                // the first row for a name.
                fg_image_data_array.Add(filename, info);
            }

            // bgimage
            for(int row = 0; row < csv_array["bgimage_size_info"].getRowNum(); ++row)
            {
                ImageInfo     info     = new ImageInfo();
                string filename = csv_array["bgimage_size_info"].getValue(row, 0);
                info.width  = int.Parse(csv_array["bgimage_size_info"].getValue(row, 1));
                info.height = int.Parse(csv_array["bgimage_size_info"].getValue(row, 2));

                if (!bg_image_data_array.ContainsKey(filename))
                {
                    bg_image_data_array.Add(filename, info);
                }
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, whereas GetBgImageData returns null.
        /// </summary>
        public ImageInfo GetFgImageData(string filename)
        {
            return fg_image_data_array[filename];

        }

        public ImageInfo GetBgImageData(string filename)
        {
            if (bg_image_data_array != null && bg_image_data_array.ContainsKey(filename))
            {
                return bg_image_data_array[filename];
            }
            else
            {
                return null;
            }
        }
    }

}
