/*
 * Tracks one person's energy, hunger, bladder and fun, which the property setters pass through
 * Utils.Clamp with bounds 0.01 and 1. From them it derives yes-or-no states at three thresholds:
 * 0.5 for bored, 0.25 for tired, hungry or needing the bathroom, and 0.1 for critical.
 * PersonNeedUpdateSystem changes the values each pass and reads these states.
 */
using System;
using UnityEngine;

[Serializable]
public class Needs
{
    public bool isRestingAtHome;
    public float energy;
    public float hunger;
    public float bladder;
    public float fun;
    /// <summary>
    /// Scales only the fun loss per update pass; constructors set 5 for passengers and 1 otherwise,
    /// so a passenger loses fun five times as fast.
    /// </summary>
    public float funReductionMultiplier;
    public float snacksDesire;

    /// <summary>
    /// Writes through these properties pass Utils.Clamp; assigning the lowercase fields directly
    /// bypasses it.
    /// </summary>
    public float Energy { get => energy; set => energy = Utils.Clamp(value, 0.01f, 1f); }
    public float Hunger { get => hunger; set => hunger = Utils.Clamp(value, 0.01f, 1f); }
    public float Bladder { get => bladder; set => bladder = Utils.Clamp(value, 0.01f, 1f); }
    public float Fun { get => fun; set => fun = Utils.Clamp(value, 0.01f, 1f); }

    public bool IsRested => energy > 0.75f;
    public bool IsTired => energy <= UrgentValue;
    public bool IsHungry => hunger <= UrgentValue;
    /// <summary>
    /// Utils.ChanceOccured is consulted with snacksDesire only when hunger is 0.5 or lower; above
    /// that the result is false without a roll.
    /// </summary>
    public bool WantsSnack => hunger <= 0.5f ? Utils.ChanceOccured(snacksDesire) : false;
    public bool IsInNeedOfBathroom => bladder <= UrgentValue;
    public bool IsBored => fun <= BelowNominalValue;
    public bool NeedIsCritical => this.bladder <= CriticalValue || 
                                  this.hunger <= CriticalValue || 
                                  this.energy <= CriticalValue || 
                                  this.fun <= CriticalValue;

    /// <summary>
    /// Hunger only has to exceed the 0.1 critical level here, so hunger 0.2 counts as hungry yet
    /// still allows fun when bladder and energy exceed 0.25.
    /// </summary>
    public bool WantsHaveFun => this.bladder > UrgentValue &&
								this.hunger > CriticalValue &&
								this.energy > UrgentValue;

	/// <summary>
	/// How low a need can go until it is considered neutral!
	/// </summary>
	private float BelowNominalValue => 0.5f;

	/// <summary>
	/// When nominal, the need has reached where need shouldsignal red!
	/// </summary>
	private float UrgentValue => 0.25f;

	/// <summary>
	/// When a need is considered to be in its critical stage!!
	/// </summary>
	private float CriticalValue => 0.1f;

    public Needs(bool isPassenger, bool isDeparting)
    {
        this.ResetRandom(isPassenger, isDeparting);
        this.funReductionMultiplier = isPassenger ? 5 : 1;
        this.SetSnackDesire(isPassenger);
    }

    /// <summary>
    /// Loaded values go through the setters, and the fun multiplier and snack desire are rederived
    /// from isPassenger rather than restored.
    /// </summary>
    public Needs(float energy, float hunger, float bladder, float fun, bool isPassenger)
    {
        this.Energy = energy;
        this.Hunger = hunger;
        this.Bladder = bladder;
        this.Fun = fun;

        this.funReductionMultiplier = isPassenger ? 5 : 1;
        this.SetSnackDesire(isPassenger);
    }

    /// <summary>
    /// Randomize the existing needs slightly!
    /// </summary>
    public void RandomizeExistingNeeds()
    {
        // Each need is jittered around its current value and written back through its setter;
        // energy 1 draws from 0.9 to 1.1 before the 1 bound applies.
        this.Energy = Utils.RandomRangeF(this.Energy - 0.10f, this.Energy + 0.10f);
        this.Hunger = Utils.RandomRangeF(this.Hunger - 0.20f, this.Hunger + 0.20f);
        this.Bladder = Utils.RandomRangeF(this.Bladder - 0.15f, this.Bladder + 0.15f);
        this.Fun = Utils.RandomRangeF(this.Fun - 0.20f, this.Fun + 0.20f);
    }

    private void SetSnackDesire(bool isPassenger)
    {
        this.snacksDesire = isPassenger ? 0.1f : 0.0025f;
    }

    /// <summary>
    /// Reset all values with the possibility to randomize the new values if it is a passenger, else employees as final representations
    /// </summary>
    public void ResetRandom(bool isPassenger, bool isDeparting)
    {
        this.Energy = isPassenger ? Utils.RandomRangeF(0.50f, 1f) : 1;
        this.Hunger = isPassenger ? Utils.RandomRangeF(isDeparting ? 0.8f : 0.25f, 1f) : 1;
        this.Bladder = isPassenger ? Utils.RandomRangeF(0.25f, 1f) : 1;
        this.Fun = isPassenger ? Utils.RandomRangeF(isDeparting ? 0.95f : 0.5f, 1f) : 1;
    }

    /// <summary>
    /// Hunger and fun are drawn from 0.05 to 0.25, at or below the hungry and bored thresholds,
    /// while funReductionMultiplier stays as it was.
    /// </summary>
    public void ResetVisitor()
    {
		this.Energy = Utils.RandomRangeF(0.95f, 1f);
		this.Hunger = Utils.RandomRangeF(0.05f, 0.25f);
		this.Bladder = Utils.RandomRangeF(0.95f, 1f);
		this.Fun = Utils.RandomRangeF(0.05f, 0.25f);
        this.SetSnackDesire(true);
	}

    public void Reset(bool andRandomize)
    {
        this.Energy = 1;
        this.Hunger = 1;
        this.Bladder = 1;
        this.Fun = 1;

        if (andRandomize)
        {
            this.RandomizeExistingNeeds();
        }
    }
}
