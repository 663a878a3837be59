/*
 * Drives a feedback form: the user picks a FeedbackType, may write a comment and include
 * diagnostics, then sends. Both commands are enabled only while nothing is being sent and no
 * feedback has gone out yet. Their enabled state is re-raised whenever IsBusy, IsFeedbackSent or
 * FeedbackType changes. SendFeedbackAsync posts through the feedback service and, if asked, the
 * diagnostics service, and reports the outcome in IsFeedbackSent and a status message. Reset
 * returns the form to its empty state.
 */
using UiPath.Semantic.Activities.Extensions;
using System;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Models;
using UiPath.Shared.Activities.Design;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.ClipboardAI.Properties;
using System.Threading;

namespace UiPath.ClipboardAI.ViewModels;

/// <summary>
/// Represents the view model for the ClipboardAI feedback widget.
/// </summary>
internal class FeedbackWidgetViewModel : BaseViewModel
{
	#region Private members

	private readonly IFeedbackService _feedbackService;
	private readonly IDiagnosticsService _diagnosticsService;
	private readonly ITaggedLogger _logger;
	private readonly Command<FeedbackType> _setFeedbackTypeCommand;
	private readonly Command _sendFeedbackCommand;
	private FeedbackType _feedbackType;
	private string _message;
	private string _comment;
	private bool _isFeedbackSent;
	private bool _isBusy;
	private bool _includeDiagnostics;
	private string _automationNotificationMessage;

	#endregion

	#region Constructors

	/// <summary>
	/// The parameterless form resolves the three services from ServiceResolver.
	/// </summary>
	public FeedbackWidgetViewModel() : this(
		ServiceResolver.Get<IFeedbackService>(), 
		ServiceResolver.Get<IDiagnosticsService>(),
		ServiceResolver.Get<ITaggedLoggerFactory>())
	{ }

	public FeedbackWidgetViewModel(IFeedbackService feedbackService, IDiagnosticsService diagnosticsService, ITaggedLoggerFactory loggerFactory)
	{
		_feedbackService = feedbackService;
		_diagnosticsService = diagnosticsService;
		// If no logger can be created, _logger stays null, so every log call uses a
		// null-conditional access.
		loggerFactory.TryCreate(nameof(FeedbackWidgetViewModel), out _logger);
		_setFeedbackTypeCommand = new Command<FeedbackType>(type => FeedbackType = type, _ => IsEnabled);
		// Sending also needs a chosen type other than None.
		_sendFeedbackCommand = new Command(() => SendFeedbackAsync().DoNotAwait(), () => IsEnabled && FeedbackType != FeedbackType.None);
		ResetCommand = new Command(Reset);
	}
	#endregion

	#region Public members

	public event EventHandler<EventArgs> FocusCommentRequested;

	public System.Windows.Input.ICommand ResetCommand { get; }

	public System.Windows.Input.ICommand SetFeedbackTypeCommand => _setFeedbackTypeCommand;

	public System.Windows.Input.ICommand SendFeedbackCommand => _sendFeedbackCommand;

	public int InstanceId { get; set; }

	public bool HasFeedback => FeedbackType != FeedbackType.None;

	public FeedbackType FeedbackType
	{
		get => _feedbackType;
		private set
		{
			if (SetIfChanged(value, ref _feedbackType))
				OnFeedbackTypeChanged();

			// The request is raised on every non-None assignment, even when the value is
			// unchanged, so choosing the same type again refocuses the comment.
			if (HasFeedback)
				FocusCommentRequested?.Invoke(this, EventArgs.Empty);
		}
	}

	public string Comment
	{
		get => _comment;
		set => SetIfChanged(value, ref _comment);
	}

	public string Message
	{
		get => _message;
		private set => SetIfChanged(value, ref _message);
	}

	public bool IsBusy
	{
		get => _isBusy;
		private set
		{
			if (SetIfChanged(value, ref _isBusy))
				OnIsEnabledChanged();
		}
	}

	public bool IsFeedbackSent
	{
		get => _isFeedbackSent;
		private set
		{
			if (SetIfChanged(value, ref _isFeedbackSent))
				OnIsEnabledChanged();
		}
	}

	public string AutomationNotificationMessage
	{
		get => _automationNotificationMessage;
		private set => SetIfChanged(value, ref _automationNotificationMessage);
	}

	public bool IsEnabled => !IsBusy && !IsFeedbackSent;

	public bool IncludeDiagnostics
	{
		get => _includeDiagnostics;
		set => SetIfChanged(value, ref _includeDiagnostics);
	}

	#endregion

	#region Internal members

	internal async Task SendFeedbackAsync()
	{
		if (IsBusy)
			return;

		IsBusy = true;
		AutomationNotificationMessage = UiPath_ClipboardAI.SendingFeedback;
		// InstanceId is read before the await. If it has changed by the time the send finishes,
		// the method stops without setting the result, clearing IsBusy or changing the message.
		var currentInstanceId = InstanceId;
		var isSent = await TrySendFeedbackAsync();

		if (currentInstanceId != InstanceId)
			return;

		if (IncludeDiagnostics)
		{
			// &= evaluates its right side in every case, so diagnostics are sent even when the
			// feedback call failed. The result is true only if both calls succeed.
			isSent &= await TrySendDiagnosticsAsync();
		}

		// After a success IsEnabled stays false, so both commands stay disabled until Reset.
		IsFeedbackSent = isSent;
		IsBusy = false;
		AutomationNotificationMessage = IsFeedbackSent ? UiPath_ClipboardAI.FeedbackSent : UiPath_ClipboardAI.FeedbackNotSent;
	}

	#endregion

	#region Private members

	private async Task<bool> TrySendFeedbackAsync()
	{
		try
		{
			// FeedbackType is sent as its integer value, together with the comment and a fixed
			// source tag.
			var request = new FeedbackRequest((int)FeedbackType, Comment, "In-App");
			await _feedbackService.SendFeedbackAsync(request, CancellationToken.None);
			return true;
		}
		catch (Exception ex)
		{
			// Failures are logged and turned into false so the caller can report them in the
			// status message.
			_logger?.Exception(ex);
			return false;
		}
	}

	private async Task<bool> TrySendDiagnosticsAsync()
	{
		try
		{
			await _diagnosticsService.SendDataCollectionDiagnosticsAsync(Comment, CancellationToken.None);
			return true;
		}
		catch (Exception ex)
		{
			_logger?.Exception(ex);
			return false;
		}
	}

	/// <summary>
	/// Setting FeedbackType to None clears Message through GetMessage and raises no focus request.
	/// </summary>
	private void Reset()
	{
		IsBusy = false;
		IsFeedbackSent = false;
		Comment = null;
		FeedbackType = FeedbackType.None;
	}

	private void OnFeedbackTypeChanged()
	{
		Message = GetMessage(FeedbackType);
		OnPropertyChanged(nameof(HasFeedback));
		_sendFeedbackCommand.RaiseCanExecuteChanged();
	}

	private void OnIsEnabledChanged()
	{
		OnPropertyChanged(nameof(IsEnabled));
		_setFeedbackTypeCommand.RaiseCanExecuteChanged();
		_sendFeedbackCommand.RaiseCanExecuteChanged();
	}

	/// <summary>
	/// None, and any value not listed, maps to null, so no message is set.
	/// </summary>
	private static string GetMessage(FeedbackType type) => type switch
	{
		FeedbackType.Positive => UiPath_ClipboardAI.FeedbackPositiveMessage,
		FeedbackType.Negative => UiPath_ClipboardAI.FeedbackNegativeMessage,
		FeedbackType.Neutral => UiPath_ClipboardAI.FeedbackNeutralMessage,
		_ => null
	};

	#endregion
}
