/*
 * Two directions for generating a source: left to right or right to left.
 */
namespace UiPath.Semantic.Activities.Extensions;

internal enum GenerateSourceDirection { Left2Right, Right2Left }
