/*
 * Read-only description of an investigation: header and text, target object, type, start,
 * duration, end and progress, with failure data inherited.
 */
using System;
using static Enums;

public interface IInvestigationData : IFailedInvestigationData
{
    string Header { get; }

    string Text { get; }

    IInvestigatable InvestigatableObject { get; }

    InvestigationType InvestigationType { get; }

    WorldTime StartTime { get; }

    TimeSpan Duration { get; }

    WorldTime EndTime { get; }

    /// <summary>
    /// The only settable member, so progress can be updated from outside.
    /// </summary>
    float CompletionPercentage { get; set; }

    bool IsResolved { get; }
}
