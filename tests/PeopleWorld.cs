using System;
using System.Collections.Generic;
using UnityEngine;

// Builds the scene singletons the people, staff and business tests go through.
internal static class PeopleWorld
{
    public static readonly List<string> Errors = new List<string>();

    public static T Add<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>Adds a component to an inactive object, lets the caller fill its inspector fields, then wakes it.</summary>
    public static T AddWith<T>(Action<T> fill) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        fill(component);
        go.SetActive(true);
        return component;
    }

    public static TimeController Time(int hour = 10)
    {
        TimeController time = Add<TimeController>();
        time.InitializeTime();
        time.ForceSetWorldTime(1, 1, 1, hour, 0, 0);
        return time;
    }

    /// <summary>Gives every colour and sprite list of a placeholder one entry, as the scene's lists have.</summary>
    public static void FillArrays(Component holder)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        foreach (System.Reflection.FieldInfo field in holder.GetType().GetFields())
        {
            if (field.FieldType == typeof(Color[]))
                field.SetValue(holder, new Color[] { Color.white });
            else if (field.FieldType == typeof(Sprite[]))
                field.SetValue(holder, new Sprite[] { sprite });
        }
    }

    /// <summary>One frame range per person animation, as the scene's animation holder carries.</summary>
    public static void Animations()
    {
        AddWith<DataPlaceholderAnimations>(d =>
        {
            d.personAnimation = ScriptableObject.CreateInstance<FSG.MeshAnimator.MeshAnimation>();
            d.baseMesh = new Mesh();
            Array values = Enum.GetValues(typeof(Enums.PersonAminations));
            d.animations = new AnimationFrameData[values.Length];
            for (int i = 0; i < values.Length; i++)
                d.animations[i] = new AnimationFrameData { animationType = (Enums.PersonAminations)values.GetValue(i) };
        });
    }

    /// <summary>Economy with fresh new-game data; the funds display gets a text and an image to write to and
    /// floating texts are off (the caller restores UIController.showUI).</summary>
    public static EconomyController Economy(float funds)
    {
        AddWith<InteractionPanelUI>(SimWorld.BalanceDisplay);
        EconomyController economy = Add<EconomyController>();
        EconomyData data = new EconomyData();
        data.funds = funds;
        economy.SetEconomyData(data);
        return economy;
    }

    /// <summary>The singletons a person needs to be created: clock, airport, tasks, progression, placeholders.</summary>
    public static void Staff(int hour = 10)
    {
        Time(hour);
        Add<AirportController>();
        Add<JobTaskController>().InitializeJobTaskController();
        Add<IncidentController>().InitializeIncidentSystem();
        Add<StatisticsRepository>();
        Add<SelectionController>();
        Add<DataPlaceholderUI>();
        Add<NotificationController>().InitializeNotificationSystem();
        Add<ProgressionManager>().InitializeProgression();
        AddWith<DataPlaceholderPerson>(FillArrays);
        Add<DataPlaceholderColors>();
        Animations();
        ObjectPoolController pool = Add<ObjectPoolController>();
        GameObject prefab = new GameObject("Employee");
        prefab.AddComponent<EmployeeController>();
        pool.personPrefabs.employee = prefab;
    }
}
