/// <summary>
/// Answers whether a requirement is currently met.
/// </summary>
public delegate bool RequirementFulfillmentCondition();
