
/*
 * Declares small import helpers: a struct pairing measurement signals with XCP ODT entries, an
 * interface exposing bus type, frame format and a settable CAN FD flag, a three-value protocol
 * enum, and option constants.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
  internal struct OdtUsage
  {
    internal Model.Protocols.Asam.Measurement[] Signals;
    internal Parser.A2L.Data.Xcp.XcpOdtEntry[] Entries;
  }

  public interface IDbcInterface
  {
    string BusType { get; }
    string FrameFormat { get; }
    bool IsCanFd { get; set; }
  }

  internal enum Protocol
  {
    None,
    Ccp,
    Xcp
  }

  public static class ImportOptions
  {
    /// <summary>
    /// Each option constant's value spells its own identifier, so stored keys and values compare
    /// directly to these names.
    /// </summary>
    public const string IO_DBC_SELECT_MODE = "IO_DBC_SELECT_MODE";

    public const string PAR_DSM_CONFIRM_J1939 = "PAR_DSM_CONFIRM_J1939";
    public const string PAR_DSM_ALWAYS_ASK = "PAR_DSM_ALWAYS_ASK";
    public const string PAR_DSM_AUTO = "PAR_DSM_AUTO";
    public const string PAR_DSM_NO_J1939 = "PAR_DSM_NO_J1939";

    public const string IO_DBC_J1939_SPECIAL = "IO_DBC_J1939_SPECIAL";

    public const string IO_A2L_SELECT_MODE = "IO_A2L_SELECT_MODE";

    public const string PAR_ASM_ALWAYS_ASK = "PAR_ASM_ALWAYS_ASK";
    public const string PAR_ASM_PREFER_CCP = "PAR_ASM_PREFER_CCP";
    public const string PAR_ASM_PREFER_XCP = "PAR_ASM_PREFER_XCP";
  }
}
