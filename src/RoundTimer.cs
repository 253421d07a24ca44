/*
 * Runs one round: a ready countdown, then a timed round with two alarm windows, then the
 * settlement screen. One accumulator, roundTimer, first times the ready phase and is reset to time
 * the round. Other components read isStart and isGameOver to gate play, and
 * GameMenuViewModel.IsReady follows the round state.
 */
using UnityEngine;

public class RoundTimer : MonoBehaviour
{
    public bool isStart { get; private set; } //判断游戏是否开始计时
    public bool isGameOver; //判断游戏是否结束
    public float oneRoundTime; //每局时长
    public float readyTime; //游戏开始前准备倒计时
    public float firstAlarmTime; //第一个倒计时警告时间
    public float secondAlarmTime; //第二个倒计时警告时间
    public float lenghtOfAlarmTimeMenuShow; //时间菜单前提示持续时长
    public Animator alarmAnimator; //倒计时警告动画

    private int remainingTime; //记录剩余时间
    private float roundTimer; //游戏计时器
    private bool isAlarmTimeShow;

    private void Start()
    {
        isStart = false;
        roundTimer = 0;
        isAlarmTimeShow = false;
    }

    void Update()
    {
        if (isGameOver)
        {
            GameMenuViewModel.Instance.IsReady = false;
            return;
        }

        // The same accumulator times both phases and is zeroed when the ready phase ends.
        roundTimer += Time.deltaTime;

        if (!isStart)
        {
            GameMenuViewModel.Instance.ShowReadyMenu();
            // Both values are truncated, so with readyTime 3 and 1.4 seconds elapsed the menu
            // shows 2.
            GameMenuViewModel.Instance.UpdateReadyTime((int)readyTime - (int)roundTimer);
            if (roundTimer >= readyTime)
            {
                roundTimer = 0;
                isStart = true;
                GameMenuViewModel.Instance.HideReadyMenu();
                GameMenuViewModel.Instance.IsReady = true;
            }

            return;
        }

        // The cast truncates toward zero. The early return below lets everything after it run only
        // once, when the whole second changes.
        int time = (int)(oneRoundTime - roundTimer);
        if (remainingTime != time)
        {
            remainingTime = time;
            // Seconds are split into minutes and seconds, so 125 shows as 2 and 5.
            GameMenuViewModel.Instance.UpdateRoundTime(remainingTime / 60, remainingTime % 60);
        }
        else
        {
            return;
        }

        //剩余时间进入警告区间时播放警告动画
        if (remainingTime <= firstAlarmTime && remainingTime > firstAlarmTime - lenghtOfAlarmTimeMenuShow)
        {
            isAlarmTimeShow = true;
            GameMenuViewModel.Instance.ShowAlarmTimeMenu((int)firstAlarmTime);
            alarmAnimator.SetInteger("State", 1);
            alarmAnimator.SetInteger("State", 2);
            return;
        }
        else if (remainingTime <= secondAlarmTime && remainingTime > secondAlarmTime - lenghtOfAlarmTimeMenuShow)
        {
            isAlarmTimeShow = true;
            GameMenuViewModel.Instance.ShowAlarmTimeMenu((int)secondAlarmTime);
            alarmAnimator.SetInteger("State", 1);
            alarmAnimator.SetInteger("State", 2);
            return;
        }
        else
        {
            if (isAlarmTimeShow)
            {
                GameMenuViewModel.Instance.HideAlarmTimeMenu();
                isAlarmTimeShow = false;
            }
        }

        //倒计时完成 关闭游戏
        if (remainingTime < 0)
        {
            isGameOver = true;

            //打开结算菜单
            GameMenuViewModel.Instance.ShowSettlementMenu();
            ScoreViewModel.Instance.GetSettlementRank();
        }
    }
}
