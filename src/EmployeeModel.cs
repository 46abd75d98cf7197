/*
 * Holds the state of one airport employee and derives its résumé, productivity and happiness from
 * that state. InitializeEmployee sets up a new hire: it calls InitializePerson and, unless the
 * object came from a save, rolls skill, salary, permissions, background seeds and appearance
 * through GenerateEmployeeData and GeneratePersonAppearance. The Education, Degree and Experience
 * properties turn a short seed string (a letter followed by an index) into a list entry, and
 * ResumeText puts them into localized sentences. Loading goes the other way:
 * SetEmployeeModelFromSerializer copies saved fields back, then adds the default zone permissions
 * again and sets the colours again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Employee data on top of PersonModel; the Space and Header attributes only group the fields in
/// the Unity inspector.
/// </summary>
[Serializable]
public class EmployeeModel : PersonModel
{
    [Space]
    [Header("Employee")]
    public Enums.EmployeeType employeeType;
    /// <summary>
    /// Taken from the first six characters of ReferenceID when the employee is generated.
    /// </summary>
    [HideInInspector] public string IDNbr;
    [Space]
    [Header("Activities")]
    public Enums.EmployeeActivity currentActivity;
    /// <summary>
    /// Neither this field nor isExecutive is copied by SetEmployeeModelFromSerializer.
    /// </summary>
    public Enums.EmployeeActivity justNowFailedActivity;
    public List<FailedActivityData> recentlyFailedActivities;
    [Space]
    public List<Enums.EmployeeAction> currentActionDescriptionList;
    [Space]
    [Header("Positioning and states")]
    public bool isHired;
    public bool isFired;
    public bool isWorking;
    public bool isPerformingJobTask;
    public bool isOnStrike;
    [HideInInspector] public int trainedIndex;
    public bool isAtStaffRoom;
    public bool isAtJobTaskLocation;
    /// <summary>
    /// The UI shows a value of 0 with its own localized label instead of a terminal number.
    /// </summary>
    public int assignedTerminalNbr;
    public bool isExecutive;
    [Space]
    [Header("Job task")]
    public string currentJobTaskReferenceID = "";
    public string currentConstructionMaterialReferenceID = "";
    /// <summary>
    /// Overwritten by GenerateEmployeeData and floored at 0.1 when loading; feeds productivity,
    /// GPA, salary and happiness.
    /// </summary>
    public float skill = 1f;
    /// <summary>
    /// Seed format is a list-selecting letter followed by an index, e.g. "A3" for entry 3 of the
    /// first list; the same format applies to degreeSeed and experienceSeed.
    /// </summary>
    public string educationSeed = "A1";
    [HideInInspector] public float salary;
    public string degreeSeed = "A1";
    [HideInInspector] public float GPA;
    public string experienceSeed = "A1";
    [HideInInspector] public int yearsOfExperience;
    [HideInInspector] public WorldTime hiringDate;
    /// <summary>
    /// Plain index into Utils.availInformation, bounded in the Information getter.
    /// </summary>
    public int informationSeed;

    public string Education
    {
        get
        {
            // An empty or null seed, or a suffix that does not parse as an integer, falls back to
            // entry 0 of lowUniversities.
            if (string.IsNullOrEmpty(this.educationSeed)) { return Utils.lowUniversities[0]; }
            int index = 0;
            if (!Int32.TryParse(this.educationSeed.SafeSubstring(1, this.educationSeed.Length), out index))
            {
                return Utils.lowUniversities[0];
            }
            // "A", "B" and "C" pick the low, normal and engineering lists, and any other letter
            // picks the prestige list (generation uses "D"). Unlike Degree and Experience, the
            // parsed index is used as it is, so the seed's number must be a valid index into the
            // chosen list.
            switch (this.educationSeed[0].ToString())
            {
                case "A":
                    return Utils.lowUniversities[index];
                case "B":
                    return Utils.normalUniversities[index];
                case "C":
                    return Utils.engineeringUniversities[index];
                default:
                    return Utils.prestigeUniversities[index];
            }
        }
    }

    public string Degree
    {
        get
        {
            if (string.IsNullOrEmpty(this.degreeSeed)) { return Utils.availableDegrees[0]; }
            int index = 0;
            if (!Int32.TryParse(this.degreeSeed.SafeSubstring(1, this.degreeSeed.Length), out index))
            {
                return Utils.availableDegrees[0];
            }
            // "A" picks the general degree list and "B" the professional one. Any other letter,
            // such as the "C0" given to janitors, uses the no-degree list. The index is bounded to
            // the chosen list, so "A99" with ten degrees reads entry 9.
            switch (this.degreeSeed[0].ToString())
            {
                case "A":
                    return Utils.availableDegrees[Utils.Clamp(index, 0, Utils.availableDegrees.Length - 1)];
                case "B":
                    return Utils.availableDegreesProfessional[Utils.Clamp(index, 0, Utils.availableDegreesProfessional.Length - 1)];
            }
            return Utils.availableDegreesNoDegree[Utils.Clamp(index, 0, Utils.availableDegreesNoDegree.Length - 1)];
        }
    }

    public string Experience
    {
        get
        {
            if (string.IsNullOrEmpty(this.experienceSeed)) { return Utils.lowCompanies[0]; }
            int index = 0;
            if (!Int32.TryParse(this.experienceSeed.SafeSubstring(1, this.experienceSeed.Length), out index))
            {
                return Utils.lowCompanies[0];
            }
            // "A" picks the low list and "B" the engineering list, and any other letter
            // (generation uses "C") reads the prestige list, each with the index bounded to that
            // list.
            switch (this.experienceSeed[0].ToString())
            {
                case "A":
                    return Utils.lowCompanies[Utils.Clamp(index, 0, Utils.lowCompanies.Length - 1)];
                case "B":
                    return Utils.engineeringCompanies[Utils.Clamp(index, 0, Utils.engineeringCompanies.Length - 1)];
            }
            return Utils.prestigeCompanies[Utils.Clamp(index, 0, Utils.prestigeCompanies.Length - 1)];
        }
    }

    public string Information
    {
        get
        {
            // informationSeed is bounded to the list, so an out-of-range saved value still reads
            // an entry.
            return Utils.availInformation[Utils.Clamp(this.informationSeed, 0, Utils.availInformation.Length - 1)];
        }
    }

    public string ResumeText
    {
        get
        {
            // Stays empty when degreeSeed is empty, so the résumé then starts with the experience
            // sentence.
            string degreeText = "";
            if (!string.IsNullOrEmpty(this.degreeSeed))
            {
                // "C" seeds use the no-degree list, so this template leaves out the degree and
                // gives only name, school and years.
                if (this.degreeSeed[0].ToString().Equals("C"))
                {
                    degreeText = LocalizationManager.GetLocalizedValueVariables("EmployeeModel.cs.key.16", this.FullName, this.Education, this.yearsOfExperience.ToString());
                }
                else
                {
                    degreeText = LocalizationManager.GetLocalizedValueVariables("EmployeeModel.cs.key.17", this.FullName, LocalizationManager.GetLocalizedValue(this.Degree), this.Education, this.yearsOfExperience.ToString());
                }
            }
            // Order of the parts: degree sentence, experience sentence, localized information
            // entry, closing sentence.
            StringBuilder sb = new StringBuilder();
            sb.Append(degreeText);
            sb.Append(LocalizationManager.GetLocalizedValueVariables("EmployeeModel.cs.key.19", this.Experience));
            sb.Append(LocalizationManager.GetLocalizedValue(this.Information));
            sb.Append(LocalizationManager.GetLocalizedValue("EmployeeModel.cs.key.21"));
            return sb.ToString();
        }
    }

    public float BaseProductivity
    {
        get
        {
            // Averages energy and bladder, then adds skill. With energy 0.6, bladder 0.4 and skill
            // 1 this gives 0.5 + 1 = 1.5. A CEO with skill 10 is clamped to 3.
            return Mathf.Clamp(((this.needs.energy + this.needs.bladder)/2) + skill, 0.5f, 3f);
        }
    }
    public float ProductivityWithProjectBoost
    {
        get
        {
            // Each stage is clamped to 0.5 to 3 again, so a boost modifier can never push the
            // value outside that range.
            return Mathf.Clamp(BaseProductivity * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.ProductivityBoost), 0.5f, 3f);
        }
    }
    public float TotalProductivity
    {
        get
        {
            // Applies the HR director presence modifier on top of the project-boosted value, with
            // the same 0.5 to 3 bounds.
            return Mathf.Clamp(ProductivityWithProjectBoost * Singleton<AirportController>.Instance.GetExecutivePresenceModifier(Enums.EmployeeType.HRDirector), 0.5f, 3f);
        }
    }
    public float Happiness
    {
        get
        {
            return GetHappiness();
        }
    }

    public bool HasTool
    {
        get
        {
            // Contractors, service technicians and janitors count as carrying a tool; every other
            // type does not.
            switch (this.employeeType)
            {
                case Enums.EmployeeType.Contractor:
                case Enums.EmployeeType.ServiceTechnician:
                case Enums.EmployeeType.Janitor:
                    return true;
            }
            return false;
        }
    }

    public void InitializeEmployee(Enums.EmployeeType employeeType)
    {
        InitializePerson();
        this.employeeType = employeeType;
        // Objects rebuilt from a save skip generation because SetEmployeeModelFromSerializer
        // supplies their data; only employeeType and InitializePerson are applied to both.
        if(!spawnedFromSerializer)
        {
            recentlyFailedActivities = new List<FailedActivityData>();
            currentActionDescriptionList = new List<Enums.EmployeeAction>();
            currentJobTaskReferenceID = "";
            isAllowedToPassSecurity = true;
            isWorking = true;
            GenerateEmployeeData(employeeType);
            GeneratePersonAppearance();
        }
    }

    /// <summary>
    /// Rolls a base skill of 0.1 to 2 and a salary of type modifier times skill. The type switch
    /// below then overwrites these and sets the seeds and extra permissions. After that come the
    /// salary jitter and the biography values, which depend on the final skill and the clamped age.
    /// </summary>
    private void GenerateEmployeeData(Enums.EmployeeType employeeType)
    {
        personType = Enums.PersonType.Employee;
        AddDefaultZonePermissions();
        // SKILL
        this.skill = Utils.RandomRangeF(0.1f, 2f);
        // SALARY
        this.salary = GetSalaryModifierByType(employeeType) * skill;
        // WEALTH
        switch (employeeType)
        {
            // The executive types get the high wealth class; all others, the CEO included in the
            // case list above, are low unless listed here.
            case Enums.EmployeeType.CEO:
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.COO:
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector:
                wealthClass = Enums.PersonWealthClass.High;
                break;
            default:
                wealthClass = Enums.PersonWealthClass.Low;
                break;
        }
        // EMPLOYEE BASED DATA
        switch (employeeType)
        {
            // NONE NORMAL EMPLOYEES
            case Enums.EmployeeType.CEO:
                // The CEO gets a fixed skill of 10 and no salary, and later skips the salary
                // jitter and floor.
                this.skill = 10f;
                this.salary = 0f;
                break;
            default:
                // Any type without its own case (Contractor, for example) gets wide access, a 0.25
                // node usage modifier, skill 1 and salary 0. The 5 floor below then raises that
                // salary to 5.
                permissions.globalAccess = true;
                permissions.unrestrictedAccess = true;
                permissions.nodeUsageModifier = 0.25f;
                permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.RestrictedZone);
                this.skill = 1f;
                this.salary = 0f;
                break;
            // LOW TIER (BASELINE)
            case Enums.EmployeeType.PassengerServiceAgent:
                this.educationSeed = "A" + Utils.RandomIndexInCollection(Utils.lowUniversities);
                this.degreeSeed = "A" + Utils.RandomIndexInCollection(Utils.availableDegrees);
                this.experienceSeed = "A" + Utils.RandomIndexInCollection(Utils.lowCompanies);
                break;
            case Enums.EmployeeType.SecurityOfficer:
                permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                permissions.unrestrictedAccess = true;
                this.educationSeed = "A" + Utils.RandomIndexInCollection(Utils.lowUniversities);
                this.degreeSeed = "A" + Utils.RandomIndexInCollection(Utils.availableDegrees);
                this.experienceSeed = "A" + Utils.RandomIndexInCollection(Utils.lowCompanies);
                break;
            case Enums.EmployeeType.Janitor:
                this.educationSeed = "A" + Utils.RandomIndexInCollection(Utils.lowUniversities);
                // "C0" makes Degree read the no-degree list and makes ResumeText use the template
                // without a degree.
                this.degreeSeed = "C" + 0;
                this.experienceSeed = "A" + Utils.RandomIndexInCollection(Utils.lowCompanies);
                break;
            case Enums.EmployeeType.ServiceTechnician:
                this.educationSeed = "A" + Utils.RandomIndexInCollection(Utils.lowUniversities);
                this.degreeSeed = "B" + 0;
                this.experienceSeed = "A" + Utils.RandomIndexInCollection(Utils.lowCompanies);
                break;
            case Enums.EmployeeType.RampAgent:
                this.educationSeed = "A" + Utils.RandomIndexInCollection(Utils.lowUniversities);
                this.degreeSeed = "A" + Utils.RandomIndexInCollection(Utils.availableDegrees);
                this.experienceSeed = "A" + Utils.RandomIndexInCollection(Utils.lowCompanies);
                break;
            // HIGH TIER
            case Enums.EmployeeType.Admin:
                // When Utils.ChanceOccured(0.25f) is true, an admin above skill 1.5 keeps 80% of
                // it (1.8 becomes 1.44). Salary is then recomputed from the reduced skill.
                if (Utils.ChanceOccured(0.25f) && this.skill > 1.5f) { this.skill *= 0.8f; }
                this.salary = this.skill * GetSalaryModifierByType(employeeType);
                this.educationSeed = "B" + Utils.RandomIndexInCollection(Utils.normalUniversities);
                this.degreeSeed = "B" + 0;
                this.experienceSeed = "C" + Utils.RandomIndexInCollection(Utils.prestigeCompanies);
                    break;
            case Enums.EmployeeType.FranchiseStaff:
                // FranchiseStaff keeps the base seeds and gets skill 1 and salary 0, which the
                // floor below raises to 5.
                this.skill = 1f;
                this.salary = 0f;
                break;
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.COO:
                this.educationSeed = "D" + Utils.RandomIndexInCollection(Utils.prestigeUniversities);
                this.degreeSeed = "A" + Utils.RandomIndexInCollection(Utils.availableDegrees);
                this.experienceSeed = "C" + Utils.RandomIndexInCollection(Utils.prestigeCompanies);
                break;
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector:
                this.educationSeed = "B" + Utils.RandomIndexInCollection(Utils.normalUniversities);
                this.degreeSeed = "A" + Utils.RandomIndexInCollection(Utils.availableDegrees);
                this.experienceSeed = "C" + Utils.RandomIndexInCollection(Utils.prestigeCompanies);
                break;
        }
        // SALARY
        if(employeeType != Enums.EmployeeType.CEO)
        {
            // Multiplies by a random 0.8 to 1.2 and floors at 5. A ramp agent with skill 1.5 has a
            // base of 15, and a factor of 1.1 gives 16.5.
            this.salary = Utils.ClampMin(salary * Utils.RandomRangeF(0.8f, 1.2f), 5);
        }
        // ZONES
        permissions.terminalAccess = true;
        // BIO DATA
        this.age = Utils.Clamp(this.age, 18, 65);
        this.IDNbr = this.ReferenceID.SafeSubstring(0, 6);
        // Maps skill 0 to 2 onto GPA 0 to 4, adds up to ±0.2 and clamps to 0.1 to 4. Skill 1.5
        // gives about 3.0, and the CEO's skill 10 clamps to 4.
        this.GPA = Utils.Clamp(Utils.Map(skill, 0f, 2f, 0f, 4f) + Utils.RandomRangeF(-0.2f, 0.2f), 0.1f, 4f);
        this.informationSeed = Utils.RandomIndexInCollection(Utils.availInformation);
        // Uses age/4 with integer division plus a random offset, capped at age minus 18. Age 40
        // gives about 10 (cap 22); age 18 is capped at 0.
        this.yearsOfExperience = Utils.ClampMax(this.age / 4 + Utils.RandomRangeI(-2f, 2f), this.age - 18);
    }

    /// <summary>
    /// Called both at generation and after loading, so every employee gets these zones no matter
    /// where the object came from.
    /// </summary>
    private void AddDefaultZonePermissions()
    {
        permissions.terminalAccess = true;
        permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
        permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.StaffZone);
        permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.None);
        permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
    }

    /// <summary>
    /// Per-type salary multiplier, also used by GetHappiness to scale the money factor back down;
    /// any type not listed, the CEO included, gets 5.
    /// </summary>
    public float GetSalaryModifierByType(Enums.EmployeeType type)
    {
        switch (type)
        {
            case Enums.EmployeeType.PassengerServiceAgent:
            case Enums.EmployeeType.ServiceTechnician:
            case Enums.EmployeeType.RampAgent:
                return 10f;
            case Enums.EmployeeType.SecurityOfficer:
                return 12f;
            case Enums.EmployeeType.Admin:
                return 20f;
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.COO:
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector:
                return 30f;
        }
        return 5f;
    }

    private float GetHappiness()
    {
        // Weights bladder more heavily than energy and keeps the result in 0 to 1.
        float needFactor = Utils.Clamp(((0.8f * needs.energy) + (1.2f * needs.bladder)) / 2, 0, 1);
        // skill × salary divided by the type modifier. A security officer with skill 0.5 and
        // salary 6 gets 0.5 × 6 / 12 = 0.25. The CEO, with salary 0, always gets 0.
        float moneyFactor = Utils.Clamp(1/GetSalaryModifierByType(employeeType) * skill * salary, 0, 1);

        // Needs are weighted 1.2 and money 0.8 before the sigmoid curve; the result is clamped to
        // 0 to 1.
        return Utils.Clamp(Utils.CalculateSigmaoidal(((1.2f*needFactor) + (0.8f*moneyFactor)) / 2, 1.04f, 1f, 7.65f, 3.6f), 0, 1);
    }

    /// <summary>
    /// Runs the base appearance first so that the employee colours overwrite it.
    /// </summary>
    public override void GeneratePersonAppearance()
    {
        base.GeneratePersonAppearance();
        SetEmployeeColors();
    }

    /*
    *   Pants and clothes
    */
    public void SetEmployeeColors()
    {
        // Clothing starts white and the photo clothes come from the non-colourable list for the
        // gender. Types without a case below keep the pants colour that was already set.
        personApperance.personClothingColorVector = Color.white;
        if (personApperance.genderType == Enums.Gender.Female)
        {
            personApperance.photoClothesIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.personPhotoClothesNonColorableFemale);
        }
        else
        {
            personApperance.photoClothesIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.personPhotoClothesNonColorableMale);
        }
        switch (this.employeeType)
        {
            case Enums.EmployeeType.Executives:
                break;
            case Enums.EmployeeType.Contractor:
                personApperance.personPantsColorVector = DataPlaceholderColors.Instance.orange;
                break;
            case Enums.EmployeeType.Janitor:
                personApperance.personPantsColorVector = DataPlaceholderColors.Instance.janitorColor;
                // Janitors and service technicians wear one colour on pants and clothing.
                personApperance.personClothingColorVector = personApperance.personPantsColorVector;
                break;
            case Enums.EmployeeType.ServiceTechnician:
                personApperance.personPantsColorVector = DataPlaceholderColors.Instance.serviceTechnicianColor;
                personApperance.personClothingColorVector = personApperance.personPantsColorVector;
                break;
            case Enums.EmployeeType.SecurityOfficer:
            case Enums.EmployeeType.RampAgent:
            case Enums.EmployeeType.CEO:
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.COO:
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector:
                personApperance.personPantsColorVector = DataPlaceholderColors.Instance.softBlack;
                break;
            case Enums.EmployeeType.AmbulanceStaff:
                personApperance.personPantsColorVector = DataPlaceholderColors.Instance.lightAirportCEOYellow;
                personApperance.personClothingColorVector = DataPlaceholderColors.Instance.lightAirportCEOYellow;
                break;
            case Enums.EmployeeType.AirportPolice:
                personApperance.personPantsColorVector = DataPlaceholderColors.Instance.lightBlue;
                personApperance.personClothingColorVector = DataPlaceholderColors.Instance.darkBlue;
                break;
            case Enums.EmployeeType.FireFighter:
                personApperance.personPantsColorVector = DataPlaceholderColors.Instance.darkBlue;
                personApperance.personClothingColorVector = DataPlaceholderColors.Instance.darkRed;
                break;
        }
    }

    /// <summary>
    /// Restores the person fields first and then the employee fields. Permissions and colours are
    /// not among the copied fields, so default zone permissions and type colours are applied again
    /// at the end. The lists are assigned by reference from the serializable object.
    /// </summary>
    public void SetEmployeeModelFromSerializer(EmployeeModelSerializable ems)
    {
        SetPersonModelFromSerializer(ems);
        employeeType = ems.employeeType;
        skill = Utils.ClampMin(ems.skill, 0.1f);
        currentActivity = ems.currentActivity;
        recentlyFailedActivities = ems.recentlyFailedActivities;
        currentActionDescriptionList = ems.currentActionDescriptionList;
        currentJobTaskReferenceID = ems.currentJobTaskReferenceID;
        currentConstructionMaterialReferenceID = ems.currentConstructionMaterialReferenceID;
        isFired = ems.isFired;
        isHired = ems.isHired;
        isWorking = ems.isWorking;
        isPerformingJobTask = ems.isPerformingJobTask;
        isOnStrike = ems.isOnStrike;
        trainedIndex = ems.trainedIndex;
        isAtStaffRoom = ems.isAtStaffRoom;
        isAtJobTaskLocation = ems.isAtJobTaskLocation;
        assignedTerminalNbr = ems.assignedTerminalNbr;
        IDNbr = ems.IDNbr;
        salary = ems.salary;
        educationSeed = ems.educationSeed;
        degreeSeed = ems.degreeSeed;
        GPA = ems.GPA;
        experienceSeed = ems.experienceSeed;
        yearsOfExperience = ems.yearsOfExperience;
        informationSeed = ems.informationSeed;
        hiringDate = ems.hiringDate;
        AddDefaultZonePermissions();
        SetEmployeeColors();
    }
}
