namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// Where the UI lists a device's solutions; DADiags maps a device to its solutions per location.
    /// </summary>
    public enum eUISolutionLocation
    {
        Troubleshooting = 0
    }

    /// <summary>
    /// Kinds of solutions, as DADiags stores them.
    /// </summary>
    public enum eSolutionType
    {
        AvailableUpdate = 0,
        InstalledUpdate = 1,
        Self = 2
    }

    /// <summary>
    /// Solution IDs of DADiags that the code names.
    /// </summary>
    public enum eSolutionID
    {
        S_DisplayTroubleShooting = 1001,
        S_CustomerAdvisory_c07636296 = 1002
    }
}
