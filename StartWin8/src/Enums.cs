namespace StartWin8
{
    /// <summary>
    /// Ready is the idle step itself: an error returns an item to None, and a download starts from
    /// Ready.
    /// </summary>
    public enum DISteps
    {
        None,
        Ready = None,
        Downloading,
        ReadyToInstall,
        Installing,
    }

    public enum UpdateErrors
    {
        UnChecked,
        NoError,
        AlreadyLatest,
        NetWork,
        Parsing,
    }

    public enum CheckUpdateSteps
    {
        UnChecked,
        Checking,
        Checked,
    }
}
