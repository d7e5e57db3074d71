/*
 * Copies the gamma vector's x, y and z into the material's red, green and blue gamma properties
 * every frame, once a material is set.
 */
using UnityEngine;
using UnityEngine.Serialization;


public class GammaShader : MonoBehaviour
{
	public Material mat;

	void Start()
	{
		
	}
	public Vector3 gamma = Vector3.one;

	void Update()
	{
		if(mat != null)
		{
			mat.SetFloat("_RGamma",gamma.x);
			mat.SetFloat("_GGamma",gamma.y);
			mat.SetFloat("_BGamma",gamma.z);
		}
	}


	internal void SetMaterial(Material new_mat)
	{
		mat = new_mat;
	}

	void OnDestroy()
	{
	}
}
