using System;

namespace UiPath.Core
{
    /// <summary>
    /// Failures of the UI framework as the element, window, selector and image operations report
    /// them; each wraps the native error it comes from.
    /// </summary>
    [Serializable]
    public class ElementOperationException : Exception
    {
        public ElementOperationException() : base("The operation on the UI element failed.") { }
        public ElementOperationException(string message) : base(message) { }
        public ElementOperationException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class InvalidUiElementException : ElementOperationException
    {
        public InvalidUiElementException() : base("The UI element is invalid.") { }
        public InvalidUiElementException(Exception inner) : base("The UI element is invalid.", inner) { }
    }

    [Serializable]
    public class UninitializedNodeException : ElementOperationException
    {
        public UninitializedNodeException() : base("The UI element is not initialized.") { }
        public UninitializedNodeException(Exception inner) : base("The UI element is not initialized.", inner) { }
    }

    [Serializable]
    public class FindElementException : ElementOperationException
    {
        public FindElementException(string message) : base(message) { }
        public FindElementException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>No element matches the selector within the timeout.</summary>
    [Serializable]
    public class SelectorNotFoundException : FindElementException
    {
        public SelectorNotFoundException(string message) : base(message) { }
        public SelectorNotFoundException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class SelectorOperationException : Exception
    {
        public SelectorOperationException(string message) : base(message) { }
        public SelectorOperationException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class InvalidSelectorException : SelectorOperationException
    {
        public InvalidSelectorException(Exception inner) : base(Properties.Resources.ExceptionInvalidSelector, inner) { }
    }

    [Serializable]
    public class WindowOperationException : Exception
    {
        public WindowOperationException(string message) : base(message) { }
        public WindowOperationException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class InvalidWindowException : WindowOperationException
    {
        public InvalidWindowException() : base(Properties.Resources.ExceptionUiWindowNull) { }
        public InvalidWindowException(Exception inner) : base(Properties.Resources.ExceptionUiWindowNull, inner) { }
    }

    [Serializable]
    public class ImageOperationException : Exception
    {
        public ImageOperationException(string message) : base(message) { }
        public ImageOperationException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class InvalidScrapeOptionsException : Exception
    {
        public InvalidScrapeOptionsException() : base(Properties.Resources.ExceptionUiScrapeOptionsNull) { }
    }
}
