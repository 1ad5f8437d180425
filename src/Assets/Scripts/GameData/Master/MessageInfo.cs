/*
 * Defines kinds of message data, numbered 0 to 2 in declaration order.
 */
namespace Share
{
    public enum MESSAGE_DATA_TYPE
    {	
		TEXT_ONLY,
		ATTACHMENT,
		GOT_ATTACHMENT,
    }
}
