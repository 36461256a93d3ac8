/*
 * Shows the level timer as a draining slider with three star markers. StartTimer must run before
 * LateUpdate or AddTime use the thresholds; it fills the slider, places the stars by the level's
 * percentages and sets the drain rate. LateUpdate drains the slider while playing and darkens each
 * star once the value falls to its threshold. AddTime refills without passing the next lost
 * threshold, and GetCountStar reads the result from the star colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerStars : MonoBehaviour {

    public Image star1;
    public Image star2;
    public Image star3;

    private float widthTimerObj;
    private Slider slider;
    private float stepValue;

    private float[] percentByStar;
    public Color colorStarActive;
    public Color colorStarNotActive;

    public void StartTimer(Level levelData)
    {
        if (levelData != null)
        {
            slider = GetComponent<Slider>();
            widthTimerObj = GetComponent<RectTransform>().rect.width - star1.GetComponent<RectTransform>().rect.width;

            slider.value = slider.maxValue;
            percentByStar = levelData.percentByStar;
            // This is the drain per second, which empties the slider in timePerLevel seconds;
            // maxValue 100 and 50 s give 2 per second.
            stepValue = slider.maxValue/ levelData.timePerLevel;
            star1.color = colorStarActive;
            star2.color = colorStarActive;
            star3.color = colorStarActive;

            star1.transform.localPosition = GetPositionByPercentage(percentByStar[0]);
            star2.transform.localPosition = GetPositionByPercentage(percentByStar[1]);
            star3.transform.localPosition = GetPositionByPercentage(percentByStar[2]);
             
        }
        else
        { 
            Debug.LogWarning("Level data in not created yet");
        }
    }

    void LateUpdate ()
    {
      if (GameplayManager.Instance.gameState == GameState.Playing && percentByStar.Length>0)
        {
            slider.value -= Time.deltaTime * stepValue;

            // Thresholds are in slider units, so a star goes dark once the value is at or below
            // its percentage.
            star3.color = slider.value > percentByStar[2] ? colorStarActive : colorStarNotActive;
            star2.color = slider.value > percentByStar[1] ? colorStarActive : colorStarNotActive;
            star1.color = slider.value > percentByStar[0] ? colorStarActive : colorStarNotActive; 
        } 
    }

    Vector3 GetPositionByPercentage(float percentTime)
    {
        percentTime = Mathf.Clamp(percentTime, 0, 100);
        // For a bar 400 wide with a 40-wide star, widthTimerObj is 360, so 25% puts a marker at x
        // 90; below 0.1% it sits at zero.
        return percentTime < 0.1f ? Vector3.zero : new Vector3(widthTimerObj / 100 * percentTime, 0, 0);
    }

    public void AddTime(float addingTime)
    {
        int maxLitStar = -1;
        if(slider.value > percentByStar[2])
        {
            star3.color = colorStarActive;
            maxLitStar = 2;
        } 
        if(slider.value > percentByStar[1])
        {
            star2.color = colorStarActive;
            maxLitStar = Mathf.Max(maxLitStar, 1);
        }
        if(slider.value > percentByStar[0])
        {
            star1.color = colorStarActive;
            maxLitStar = Mathf.Max(maxLitStar, 0); 
        }
        // E.g. slider 60 with thresholds 25/50/80: maxLitStar is 1, so the cap is 80; with all
        // stars lit the cap is 100.
        slider.value = Mathf.Clamp(slider.value + addingTime, slider.minValue, maxLitStar + 1 >= percentByStar.Length ? 100:percentByStar[maxLitStar+1]);
    }

    public int GetCountStar(){
        // Checks from the top star down, relying on lower stars being lit whenever a higher one
        // is, since the thresholds ascend.
        if(star3.color.Equals(colorStarActive)){
            return 3;
        }

        if(star2.color.Equals(colorStarActive)){
            return 2;
        }
        if(star1.color.Equals(colorStarActive)){
            return 1;
        }

        return 0;
    }
}
