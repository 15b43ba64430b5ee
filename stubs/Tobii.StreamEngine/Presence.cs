// Stand-in for the tracker's presence types. The scripts use them without importing
// Tobii.StreamEngine, so they stand in the global namespace.
public enum tobii_presence_status_t
{
    TOBII_PRESENCE_STATUS_UNKNOWN,
    TOBII_PRESENCE_STATUS_AWAY,
    TOBII_PRESENCE_STATUS_PRESENT,
}

public struct tobii_presence_t
{
    public long timestamp_us;
    public tobii_presence_status_t status;
}
