/*
 * An immutable record of property name, variable name and type, compared by value.
 */
using System;

namespace UiPath.LanguageModel.Workflow.Models;

public record ProposedOutVariable(string PropertyName, string Name, Type Type);
