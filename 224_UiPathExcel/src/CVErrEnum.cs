/*
 * Names Excel cell error kinds with fixed negative integer codes; do not renumber them.
 */
namespace UiPath.Excel;

internal enum CVErrEnum
{
    ErrDiv0 = -2146826281,
    ErrGettingData = -2146826245,
    ErrNA = -2146826246,
    ErrName = -2146826259,
    ErrNull = -2146826288,
    ErrNum = -2146826252,
    ErrRef = -2146826265,
    ErrValue = -2146826273
}
