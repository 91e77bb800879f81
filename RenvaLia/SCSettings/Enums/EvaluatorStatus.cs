/*
 * Result codes held in SettingsCondition.Status, spanning true or false, success or failure, and
 * several error kinds.
 */
namespace SCSettings.Enums
{
    public enum EvaluatorStatus
    {
        None,
        True,
        False,
        SyntaxError,
        InvalidVariables,
        EvaluationError,
        UnknownError,
        Success,
        Failed,
        InvalidExpression,
        GenericError
    }
}
