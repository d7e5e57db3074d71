/*
 * Runs the quiz scene: it shows a yes/no prompt, then three two-choice questions, each ending in
 * an error message and a return to TitleMenuScene when answered wrongly. A full pass sets four
 * story flags, turns on trophy awarding, saves system data and, once the dialog and save are done,
 * fades back to TitleMenuScene. The whole sequence runs as one coroutine started from Start.
 */
using System.Collections;
using UnityEngine;

namespace MyApplication
{
    public class TitleMenuQuiz : ButtonGroup
    {
        public override void Start()
        {
            base.Start();

            Init(true);
            Activate(true);

            FadeManager.Instance.RequestFadeOut();

            SoundManager.Instance.PlayBGM(Label.BGM.M_6, SoundManager.BGM_LAYER.FIELD_DEFAULT);

            LanguageDataManager.Instance.SwapLangTexture(this.transform.Find("RootCanvas/TitleImage"));

            StartMenuCoroutine(QuizCoroutine());
        }

        private IEnumerator QuizCoroutine()
        {
            // Waits one second before the first dialog so the opening fade-out can play.
            yield return new WaitForSeconds(1);

            yield return CommonDialog.StartYesNoDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ_START));

            // A No answer fades to black and loads TitleMenuScene.
            if(CommonDialog.GetIsYes() == false)
            {
                yield return ToOtherScene("TitleMenuScene");
            }

            yield return CommonDialog.StartQuestionDialog(
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__1),
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__1_RED),
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__1_WHITE)
            );

            // The first question accepts the left choice.
            if (CommonDialog.GetIsLeft() == false)
            {
                yield return CommonDialog.StartMessageDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ_ERROR),0);
                yield return ToOtherScene("TitleMenuScene");
            }

            yield return CommonDialog.StartQuestionDialog(
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__2),
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__2_FOUR),
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__2_THREE)
            );

            // The second question accepts the right choice, so choosing left counts as wrong.
            if (CommonDialog.GetIsLeft())
            {
                yield return CommonDialog.StartMessageDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ_ERROR),0);
                yield return ToOtherScene("TitleMenuScene");
            }

            yield return CommonDialog.StartQuestionDialog(
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__3),
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__3_SAINT),
                SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ__3_WITCH)
            );

            // The third question accepts the left choice.
            if (CommonDialog.GetIsLeft() == false)
            {
                yield return CommonDialog.StartMessageDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ_ERROR),0);
                yield return ToOtherScene("TitleMenuScene");
            }

            yield return CommonDialog.StartMessageDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.QUIZ_SUCCESS),0);

            UserData.Instance.SetNovelFlag("sf.fataend", 1);
            UserData.Instance.SetNovelFlag("sf.scenarioFD", 1);
            UserData.Instance.SetNovelFlag("sf.append", 1);
            UserData.Instance.SetNovelFlag("sf.mainprologue", 1);

            // Trophy awarding is enabled before the save is requested, together with the four
            // flags set above.
            TrophyManager.allowTrophyAwarding = true;

            SaveRequestManager.RequestHandle save_request_handle = UserData.Instance.SaveSystemData();

            CommonDialog common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();

            // Leaves the loop only when the success dialog has closed and the save request has
            // either finished or failed. A failed save still lets the scene return to the title.
            while (common_dialog.IsFinished == false || (save_request_handle.is_failed == false && save_request_handle.is_finished == false))
            {
                yield return null;
            }

            yield return ToOtherScene("TitleMenuScene");

            yield return null;
        }

        private IEnumerator ToOtherScene(string scene_name)
        {
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK);

            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }
            TransitionManager.LoadScene(scene_name);

            yield return null;
        }

    }
}
