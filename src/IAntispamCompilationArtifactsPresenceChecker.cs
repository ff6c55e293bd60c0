namespace Enterprise.Updater.Tasks
{
    /// <summary> Методы классов, его реализующих, позволяют проверить наличие артефактов компиляции антиспама. </summary>
    public interface IAntispamCompilationArtifactsPresenceChecker
    {
        /// <summary> Флаг наличия артефактов модуля антиспама. </summary>
        bool IsDbFsPresent { get; }
    }
}
