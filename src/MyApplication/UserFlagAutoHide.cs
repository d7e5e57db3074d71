/*
 * Each frame, shows this object's Image only while the chosen UserData flag equals is_true_disp_,
 * and hides it when UserData is unavailable.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

namespace MyApplication
{
  public class UserFlagAutoHide : MonoBehaviour
  {
    public UserData.Flags flag_name_;
    public bool is_true_disp_;


    void Start()
    {}

    void Update()
    {
      if( SingletonMonoBehaviour<UserData>.Instance && SingletonMonoBehaviour<UserData>.Instance.GetFlag(flag_name_) == is_true_disp_)
      {
        GetComponent<Image>().enabled = true;
      }
      else
      {
        GetComponent<Image>().enabled = false;
      }
    }
  }
}
