namespace KurinDeluxeEditionVehicles.Dominant
{
    /// <summary>The launcher's stages, in order; Idle is the unset value.</summary>
    public enum LaunchStage
    {
        Idle,
        Deploying,
        Countdown,
        Finished
    }
}
