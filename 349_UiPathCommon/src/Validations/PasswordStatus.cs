/*
 * Password check outcome: valid, too short, no lowercase letter, or no digit.
 */
namespace UiPath.Common.Validations
{
    public enum PasswordStatus
    {
        Valid = 0,
        TooShort = 1,
        NoLowerCase = 2,
        NoDigit = 3
    }
}
