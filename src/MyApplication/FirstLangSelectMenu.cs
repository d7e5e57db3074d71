using UnityEngine;
using MyApplication.Label;

namespace MyApplication
{
    public class FirstLangSelectMenu : ButtonGroup
    {
        private MenuItemTab tab_obj;

        public override void Start()
        {
            base.Start();
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut( 0.5f );
            SetItemsByLangID();
            OnLangChange();
            Init( true );
            Activate( true );
        }

        // Update is called once per frame
        public override void Update()
        {
            base.Update();
        }

        //---ここからは自作関数………………………………………

        private void SetItemsByLangID()
        {
            MenuItemSelect lang_select = GameObject.Find( "LanguageSelect" ).GetComponent<MenuItemSelect>();

            for( int i = 0; i < SingletonMonoBehaviour<LanguageDataManager>.Instance.GetLanguageNum(); i++ )
            {
                lang_select.AddLabel( SingletonMonoBehaviour<LanguageDataManager>.Instance.GetLanguageName(i) );
            }

            lang_select.SetLabelIndex( UserData.Instance.LanguageIndex );

            lang_select.SetOnChangedCallback( 
                    (int index) => 
                        {
                            UserData.Instance.LanguageIndex = index;
                            OnButtonSelected( GameObject.Find("LanguageSelect").GetComponent<MenuItemSelect>() );
                            OnLangChange();
                        }
                    );
        }

        public override void OnClick(SelectableInterface button)
        {
            if(button.GetObject().name == "DecideButton")
            {
                StartMenuCoroutine( ToOtherScene( "TitleMenuScene" ) );
            }
            //タブの選択コールバック
            if(button.GetObject().name == "MenuItemTab")
            {
                int index = (int)button.GetValue();
                UserData.Instance.LanguageIndex = index;
            }
        }

        private System.Collections.IEnumerator ToOtherScene( string scene_name )
        {
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_BLACK , 0.5f );

            while( SingletonMonoBehaviour<FadeManager>.Instance.isChanging() )
            {
                yield return null;
            }

            UserData.Instance.SetFlag( UserData.Flags.FIRST_BOOT_END , true );
            UserData.Instance.SaveSystemData();

            TransitionManager.LoadScene( scene_name );


            yield return null;
        }


        private void OnLangChange()
        {
            // Decideで飛ばす
            GameObject decide_button = GameObject.Find( "DecideButton" );
            decide_button.transform.Find( "Text2" ).GetComponent<TMPro.TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage( SystemMessage.MENU_LANG_DECIDE );
            decide_button.transform.Find( "Text" ).GetComponent<TMPro.TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage( SystemMessage.MENU_LANG_DECIDE );

            // タイトル
            SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture( this.transform.Find( "TitleImage" ) );
        }

    }
}
