/*
 * Reasons a display context changed: available, unavailable, shut down, or unknown.
 */
namespace SRUnity
{
  public enum SRContextChangeReason
  {
    SRAvailable,
    SRUnavailable,
    Shutdown,
    Unknown
  }
}
