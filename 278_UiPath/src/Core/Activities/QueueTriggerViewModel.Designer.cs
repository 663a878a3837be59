using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using UiPath.Activities.Api.Base;
using UiPath.Activities.System.Properties;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.Net;
using Microsoft.Rest;
using System.Threading;

namespace UiPath.Core.Activities;

internal class QueueTriggerViewModel : DesignPropertiesViewModel
{
    private string? _folderPath;
    private bool? _shouldThrowValidationError;

    private readonly IAccessProvider? _tokenProvider;
    private QueueDynamicDataSourceBuilder? _queueDynamicDataSourceBuilder;
    private FolderPathDynamicDataSourceBuilder? _folderPathDynamicDataSourceBuilder;

    public DesignProperty<string> FolderPath { get; set; }
    public DesignProperty<string> QueueName { get; set; }
    public DesignOutArgument<QueueItem> TransactionItem { get; set; }

    public QueueTriggerViewModel(IDesignServices services) : base(services)
    {
        _tokenProvider = services.GetService<IAccessProvider>();
    }

    protected override async ValueTask InitializeModelAsync()
    {
        await base.InitializeModelAsync();

        FolderPath.OrderIndex = 0;
        FolderPath.IsVisible = false;
        FolderPath.DisplayName = UiPath_System_Activities.FolderPath;

        QueueName.OrderIndex = 1;
        QueueName.IsRequired = true;
        QueueName.IsPrincipal = true;
        QueueName.DisplayName = UiPath_System_Activities.QueueName;
        QueueName.Placeholder = UiPath_System_Activities.Activity_QueueItem_Property_QueueName_Description;

        _folderPathDynamicDataSourceBuilder = new FolderPathDynamicDataSourceBuilder(_tokenProvider, Services, null, false);
        _queueDynamicDataSourceBuilder = new QueueDynamicDataSourceBuilder(_tokenProvider, Services, FolderPath.Value, false);

        FolderPath.SupportsDynamicDataSourceQuery = true;
        FolderPath.RegisterService<IDynamicDataSourceBuilder>(_folderPathDynamicDataSourceBuilder);
        FolderPath.Widget = new DefaultWidget { Type = "AutoComplete", Metadata = new Dictionary<string, string>() };
        FolderPath.Placeholder = UiPath_System_Activities.FolderPathPlaceholder;
        FolderPath.AddAsyncValidator(ValidateFolderPath);

        QueueName.SupportsDynamicDataSourceQuery = true;
        QueueName.RegisterService<IDynamicDataSourceBuilder>(_queueDynamicDataSourceBuilder);
        QueueName.Widget = new DefaultWidget { Type = "AutoComplete", Metadata = new Dictionary<string, string>() };
    }

    public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
    {
        var results = await base.UpdateAsync(propertyName, value);

        if (_folderPath != FolderPath.Value || _folderPath == null)
        {
            _folderPath = FolderPath.Value;
            _queueDynamicDataSourceBuilder!._folderPath = _folderPath;

            try
            {
                var dataSource = await _queueDynamicDataSourceBuilder.GetDynamicDataSourceAsync("", 100, 0, default(CancellationToken));
                _shouldThrowValidationError = false;
                QueueName.DataSource = dataSource;
            }
            catch (HttpOperationException ex)
            {
                if (ex.Response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _shouldThrowValidationError = true;
                }
            }
            finally
            {
                await base.UpdateAsync(propertyName, value);

                if (string.Equals(propertyName, nameof(FolderPath)))
                {
                    QueueName.Value = null;
                }
            }
        }

        return results;
    }

    protected ValueTask<ValidationResult> ValidateFolderPath(object value)
    {
        if (_shouldThrowValidationError == true)
        {
            return new ValueTask<ValidationResult>(new ValidationResult(UiPath_System_Activities.MissingPermissionsAccessForbidden, new[] { nameof(FolderPath) }));
        }

        return new ValueTask<ValidationResult>(ValidationResult.Success);
    }
}
