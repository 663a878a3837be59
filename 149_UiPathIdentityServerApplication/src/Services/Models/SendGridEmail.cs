namespace UiPath.IdentityServer.Application.Services.Models
{
    /// <summary>
    /// A templated message for SendGrid: sender, one recipient, the template and its data.
    /// </summary>
    public class SendGridEmail
    {
        public string FromAddress { get; set; }
        public string FromName { get; set; }
        public string ToAddress { get; set; }
        public string TemplateId { get; set; }
        public object DynamicTemplateData { get; set; }
    }
}
