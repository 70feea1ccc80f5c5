namespace QUADETOR.Communication
{
    /// <summary>
    /// The list of DHCP message types
    /// </summary>
    public enum DHCPMsgType
    {
        /// <summary>
        /// DHCP Discover
        /// </summary>
        DHCPDISCOVER = 1,

        /// <summary>
        /// DHCP Offer
        /// </summary>
        DHCPOFFER = 2,

        /// <summary>
        /// DHCP Request
        /// </summary>
        DHCPREQUEST = 3,

        /// <summary>
        /// DHCP Decline
        /// </summary>
        DHCPDECLINE = 4,

        /// <summary>
        /// DHCP ACK
        /// </summary>
        DHCPACK = 5,

        /// <summary>
        /// DHCP NAK
        /// </summary>
        DHCPNAK = 6,

        /// <summary>
        /// DHCP Release
        /// </summary>
        DHCPRELEASE = 7,

        /// <summary>
        /// DHCP Inform
        /// </summary>
        DHCPINFORM = 8
    }
}
