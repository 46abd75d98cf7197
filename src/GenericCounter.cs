/*
 * Drives an integer counter built from a UI prefab with increase and decrease buttons, an amount
 * label and optional plus-ten and minus-ten buttons. Every write to Value clamps it between Min
 * and Max, refreshes the label and disables whichever direction has reached its bound. Button
 * clicks go through Increase or Decrease, which change Value, play the click animation and then
 * pass the clamped result to the caller's callback. Setting Min or Max re-clamps the current
 * value.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenericCounter
{
    private readonly Button increaseBtn;
    private readonly Button decreaseBtn;
    private readonly Button increase10Btn;
    private readonly Button decrease10Btn;
    private readonly TextMeshProUGUI counterText;
    private readonly GameObject rootGameObject;
    private readonly bool use10Step;

    private int currentValue;
    public int Value
    {
        get => currentValue;
        set
        {
            // With Min 0 and Max 5, assigning 8 stores 5, shows 5 and disables the increase
            // buttons.
            currentValue = Utils.Clamp(value, Min, Max);
            VerifyInteractable();
            SetText(currentValue);
        }
    }

    private int max;
    public int Max
    {
        get => max;
        set
        {
            max = value;
            // Re-clamps through Value so the label and buttons follow; lowering Max from 10 to 3
            // while Value is 7 sets Value to 3.
            Value = Utils.ClampMax(Value, value);
        }
    }

    private int min;
    public int Min
    {
        get => min;
        set
        {
            min = value;
            Value = Utils.ClampMin(Value, value);
        }
    }

    public bool InteractableIncrease
    {
        get => increaseBtn.interactable;
        set
        {
            increaseBtn.interactable = value;
            // The ten-step buttons are assigned only when use10Step is set, so they are skipped
            // otherwise.
            if (use10Step)
            {
                increase10Btn.interactable = value;
            }
        }
    }
    public bool InteractableDecrease
    {
        get => decreaseBtn.interactable;
        set
        {
            decreaseBtn.interactable = value;
            if (use10Step)
            {
                decrease10Btn.interactable = value;
            }
        }
    }

    public GenericCounter(Transform root, int start, int min, int max, Action<int> increase, Action<int> decrease, bool use10Step = false)
    {
        counterText = root.Find("AmountText").GetComponent<TextMeshProUGUI>();
        rootGameObject = root.gameObject;
        increaseBtn = root.Find("IncreaseButton").GetComponent<Button>();
        decreaseBtn = root.Find("DecreaseButton").GetComponent<Button>();
        Animator animator = root.GetComponent<Animator>();

        // Backing fields are written directly, so start is not clamped here: with max 10, a start
        // of 12 shows 12 and VerifyInteractable then disables increase.
        this.max = max;
        this.min = min;
        this.currentValue = start;

        increaseBtn.onClick.AddListener(() =>
        {
            int updateValue = 1;
            // Holding either Control key makes one click step by 10 instead of 1; the result is
            // still clamped, so from 95 with Max 100 it lands on 100.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                updateValue = 10;
            }
            Increase(updateValue, animator, increase);
        });

        decreaseBtn.onClick.AddListener(() =>
        {
            int updateValue = 1;
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                updateValue = 10;
            }
            Decrease(updateValue, animator, decrease);
        });


        // 10 step setup
        this.use10Step = use10Step;
        Transform increase10Trans = root.Find("IncreaseBy10Button");
        Transform decrease10Trans = root.Find("DecreaseBy10Button");
        // The ten-step buttons are wired only when both exist and use10Step is set; when it is not
        // set they are deactivated rather than removed.
        if (increase10Trans != null && decrease10Trans != null)
        {
            if (use10Step)
            {
                increase10Btn = increase10Trans.GetComponent<Button>();
                increase10Btn.onClick
                    .AddListener(() => { Increase(10, animator, increase); });

                decrease10Btn = decrease10Trans.GetComponent<Button>();
                decrease10Btn.onClick
                    .AddListener(() => { Decrease(10, animator, decrease); });
            }
            Utils.AttemptEnableDisableGameObject(increase10Trans.gameObject, use10Step);
            Utils.AttemptEnableDisableGameObject(decrease10Trans.gameObject, use10Step);
        }

        SetText(currentValue);
        VerifyInteractable();
    }

    /// <summary>
    /// Value += goes through the setter, so the callback always receives the clamped value.
    /// </summary>
    private void Increase(int updateValue, Animator animator, Action<int> onIncrease)
    {
        Value += updateValue;
        Animate(animator);
        VerifyInteractable();
        onIncrease(Value);
    }

    private void Decrease(int updateValue, Animator animator, Action<int> onDecrease)
    {
        Value -= updateValue;
        Animate(animator);
        VerifyInteractable();
        onDecrease(Value);
    }

    public void SetText(string text)
    {
        counterText.text = text;
    }

    public void SetTextColor(Color newColor)
    {
        counterText.color = newColor;
    }

    /// <summary>
    /// Shows or hides the whole counter through its root GameObject.
    /// </summary>
    public void Toggle(bool value)
    {
        Utils.AttemptEnableDisableGameObject(rootGameObject, value);
    }

    /// <summary>
    /// At Min the decrease buttons turn off and at Max the increase buttons do; when Min equals Max
    /// both are off.
    /// </summary>
    public void VerifyInteractable()
    {
        InteractableDecrease = Value > Min;
        InteractableIncrease = Value < Max;
    }

    private void SetText(int value)
    {
        counterText.text = value.ToString();
    }

    /// <summary>
    /// Plays CounterClick on the root's Animator; the range check passes for any value already
    /// clamped by the setter.
    /// </summary>
    private void Animate(Animator animator)
    {
        if (Value >= Min && Value <= Max)
        {
            animator.Play("CounterClick");
        }
    }

}
