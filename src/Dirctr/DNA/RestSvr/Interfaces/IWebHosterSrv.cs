namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces
{
    /// <summary>
    /// The service that a web host serves.
    /// </summary>
    public interface IWebHosterSrv
    {
    }
}
