namespace SelleNor.Enums;

/// <summary>
/// Seven evaluator outcomes; None is zero, so it is the default value.
/// </summary>
public enum EvaluatorStatus
{
    None,
    True,
    False,
    SyntaxError,
    InvalidVariables,
    EvaluationError,
    UnknownError
}
