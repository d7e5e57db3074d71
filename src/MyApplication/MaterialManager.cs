/*
 * Finds a material in an inspector-filled list by its name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
    public class MaterialManager: SingletonMonoBehaviour<MaterialManager>
    {

        public List<Material> material_list = new List<Material>();

        /// <summary>
        /// Linear search that returns the first match by name, or null when none matches.
        /// </summary>
        public Material GetMaterial(string name)
        {
            foreach(Material material in material_list)
            {
                if(material.name == name)
                {
                    return material;
                }
            }

            return null;
        }
    }
}
