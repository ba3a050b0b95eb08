/*
 * Turns a model name and a size in megabytes into the text and flags that a size dialog binds to.
 * The constructor sets the name, formats the size into a number and a unit, then grades the raw
 * size against the StaticRefs thresholds. That grading picks one message, one of four image flags
 * and the window height. Every setter ignores an equal value and otherwise raises
 * OnPropertyChanged, so bindings refresh only on real changes.
 */
using RalveZo.Bento.UI;
using System;

namespace RalveZo.Bento.ModelSize.UI.ViewModels;

public class ModelSizeViewModel : BaseViewModel
{
    #region Properties

    public string WindowName
    {
        get => StaticRefs.WindowTitle;
    }

    private string modelName;

    public string ModelName
    {
        get => modelName;
        set
        {
            if (string.Equals(modelName, value, StringComparison.Ordinal)) return;
            modelName = value;
            OnPropertyChanged();
        }
    }

    private string modelSize;

    public string ModelSize
    {
        get => modelSize;
        set
        {
            if (string.Equals(modelSize, value, StringComparison.Ordinal)) return;
            modelSize = value;
            OnPropertyChanged();
        }
    }

    private string modelSizeUnits;

    public string ModelSizeUnits
    {
        get => modelSizeUnits;
        set
        {
            if (string.Equals(modelSizeUnits, value, StringComparison.Ordinal)) return;
            modelSizeUnits = value;
            OnPropertyChanged();
        }
    }

    private bool isLargeModel;

    public bool IsLargeModel
    {
        get => isLargeModel;
        set
        {
            if (isLargeModel == value) return;
            isLargeModel = value;
            OnPropertyChanged();
        }
    }


    private string largeModelMessage;

    public string LargeModelMessage
    {
        get => largeModelMessage;
        set
        {
            if (string.Equals(largeModelMessage, value, StringComparison.Ordinal)) return;
            largeModelMessage = value;
            OnPropertyChanged();
        }
    }

    private bool showFatCatGif1;

    public bool ShowFatCatGif1
    {
        get => showFatCatGif1;
        set
        {
            if (showFatCatGif1 == value) return;
            showFatCatGif1 = value;
            OnPropertyChanged();
        }
    }

    private bool showFatCatGif2;

    public bool ShowFatCatGif2
    {
        get => showFatCatGif2;
        set
        {
            if (showFatCatGif2 == value) return;
            showFatCatGif2 = value;
            OnPropertyChanged();
        }
    }

    private bool showFatCatGif3;
    public bool ShowFatCatGif3
    {
        get => showFatCatGif3;
        set
        {
            if (showFatCatGif3 == value) return;
            showFatCatGif3 = value;
            OnPropertyChanged();
        }
    }

    private bool showFatCatGif4;
    public bool ShowFatCatGif4
    {
        get => showFatCatGif4;
        set
        {
            if (showFatCatGif4 == value) return;
            showFatCatGif4 = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This is the height for a model of 100 MB or less; SetFatCatGifAndMessage raises it to 500
    /// for larger ones.
    /// </summary>
    private int windowHeight = 250;
    public int WindowHeight
    {
        get => windowHeight;
        set
        {
            if (windowHeight == value) return;
            windowHeight = value;
            OnPropertyChanged();
        }
    }
    #endregion

    public ModelSizeViewModel(string modelName, double modelSize)
    {
        ModelName = modelName;
        
        // The unrounded double goes on to the grading step, so rounding never moves a model across
        // a threshold.
        ModelSize = FormatModelSize(modelSize, out var units);
        ModelSizeUnits = units;

        SetFatCatGifAndMessage(modelSize);
    }

    /// <summary>
    /// Values above 1024 MB are shown in GB by dividing by 1024; anything else, including zero,
    /// stays in MB. Both are rounded to two decimals, so 123.4567 becomes 123.46 MB, and exactly
    /// 1024 stays 1024 MB.
    /// </summary>
    public static string FormatModelSize(double modelSize, out string units)
    {
        if (modelSize > 1024)
        {
            units = "GB";
            return Math.Round(modelSize / 1024, 2).ToString();
        }

        units = "MB";
        return Math.Round(modelSize, 2).ToString();
    }

    /// <summary>
    /// The checks run from the largest threshold down, so only the first match sets a message and
    /// an image flag. For example, 350 MB fails the 1024 and 500 tests, passes 200, and gets the
    /// big-model message and image 2. At 100 MB or less nothing is set and the message stays null.
    /// </summary>
    private void SetFatCatGifAndMessage(double modelSize)
    {
        if (modelSize > StaticRefs.minSizeForChonkerSizeModel)
        {
            LargeModelMessage = "(What a chonker!)";
            ShowFatCatGif4 = true;
        }
        else if (modelSize > StaticRefs.maxSizeForVeryLargeModel)
        {
            LargeModelMessage = "(What a huge model!)";
            ShowFatCatGif3 = true;
        }
        else if (modelSize > StaticRefs.maxSizeForLargeModel)
        {
            LargeModelMessage = "(What a big model!)";
            ShowFatCatGif2 = true;
        }
        else if (modelSize > StaticRefs.maxSizeForSmallModel)
        {
            LargeModelMessage = "(Getting a tad big!)";
            ShowFatCatGif1 = true;
        }

        // This uses the same 100 MB bound as the smallest tier, so the taller layout appears
        // exactly when one of the four messages was chosen.
        if (modelSize > StaticRefs.maxSizeForSmallModel) { IsLargeModel = true; WindowHeight = 500; }
    }
}
