namespace UiPath.Callout.CalloutForm
{
    public delegate void FormResultHandler(object sender, FormResultArgs e);

    public delegate void ThemeAppliedHandler(object sender, ThemeAppliedArgs e);
}
