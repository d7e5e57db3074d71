/*
 * A component that fills its own uGUI Text and/or TextMeshProUGUI with the localized message for
 * message_id on Start. Menus can change message_id later, so a second Replace call shows the new
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MyApplication;

namespace MyApplication
{
    public class SystemMessageSetter : MonoBehaviour
    {
        [SerializeField]
        [SearchableEnum]
        public Label.SystemMessage message_id = Label.SystemMessage.INVALID;//呼び出すメッセージのID 

        // Use this for initialization
        void Start()
        {
            //アタッチしたオブジェクトのメッセージを置き換える
            Replace();
        }

        public void Replace()
        {
            // INVALID leaves the label's authored text as it is.
            if (message_id == Label.SystemMessage.INVALID)
            {
                return;
            }

            // This returns an empty string when no SystemMessageDataManager exists.
            string str_message = SystemMessageDataManager.GetMessage(message_id);

            //uGUIのtextかどうかを調べる
            Text uGUItext = GetComponent<Text>();
            if (uGUItext)
            {
                uGUItext.text = str_message;
            }

            TextMeshProUGUI tmProtext = GetComponent<TextMeshProUGUI>();
            // Both checks are independent, so an object that has both kinds of label gets the
            // message in both.
            if (tmProtext)
            {
                tmProtext.text = str_message;
            }
            
            return;
        }
    }
};
