/*
 * Foundation type exposed both as a property and through a setter method.
 */
using static Enums;

public interface IFoundation
{
    FoundationType Foundation { get; set; }

    void SetFoundationType(FoundationType foundationType);
}
