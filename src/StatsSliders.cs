/*
 * Groups the five fill images that show progress towards each target.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class StatsSliders
{
    public Image carsSlider, bikesSlider, civiliansSlider, gangsterSlider, progressSlider;
}
