// Stand-in for the host's Philips Hue service contract: the statuses the service reports.
namespace Contract.PhilipsHue
{
    public enum PhilipsHueStatus
    {
        BRIDGE_REQUEST_ABORTED,
        BRIDGE_ADDRESS_INVALID,
        CONVERTING_STARTED,
        HARDWARE_NOT_FOUND,
        DISCOVERED_HUE,
        DISCOVERED_HUE_COMPLETED,
        EMPTY,
        EXIT_PAIRING_MODE,
        FIRMWARE_UPDATING,
        UNAUTHORIZED,
        UNAUTHORIZED_GUEST,
        NO_GROUP_FOUND,
        DONE_COMPLETE,
        DO_REFRESH,
        USING_AS_IP,
        AUTHORIZING_PAIRED,
        AUTHORIZING_PAIRING,
        AUTHORIZING,
        WHITE_BALANCE_COLOR,
        CONVERTING_COMPLETED,
        ACTIVATION_DONE_COMPLETED,
        REFRESH_UI,
        CONVERTING_LINKED_FLOW,
        AUTHORIZING_FAILED,
        PAIR_FROM_KV
    }
}
