/*
 * Wraps the message-box responses from WebAPI and drives the message requests: fetching the list,
 * fetching attached data, marking messages read and deleting them. Each public call starts a
 * coroutine on the given MonoBehaviour. The coroutine resets the flags of ManagerBase<Message>,
 * issues one WebAPI request, waits a frame at a time until it completes, then sets the flags. Only
 * check keeps any of the response, by wrapping the whole ResponseData as a MessageList. Callers
 * poll Message.isDone and isError, whose flags are separate from Generic's.
 */
using RS.SelvaTec;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace RS
{
    // --- MessageListInfo -----------------------------------------------------------------------

    public class MessageList : JSONSupport
    {
        public MessageList( Dictionary< string, object > pDic )
        {
            m_dict = pDic;
        }

        // messageListCnt
        public int messageListCnt
        {
            get { return getInt( "messageListCnt" ); }
        }

        // MessageListItem messageList
        public MessageListItem messageList( int pInd )
        {
            // Each call allocates a new wrapper over the pInd-th element of the messageList array.
            // messageListCnt is read from its own key rather than counted from that array.
            return new MessageListItem( getListItem( "messageList", pInd ) );
        }

    }

    // --- MessageListItemInfo -----------------------------------------------------------------------

    public class MessageListItem : JSONSupport
    {
        public MessageListItem( Dictionary< string, object > pDic )
        {
            m_dict = pDic;
        }

        // messageNo
        public long messageNo
        {
            get { return getLong( "messageNo" ); }
        }

        // title
        public string title
        {
            get { return getString( "title" ); }
        }

        // textBody
        public string textBody
        {
            get { return getString( "textBody" ); }
        }

        // isNew
        public int isNew
        {
            get { return getInt( "isNew" ); }
        }

        // isRead
        public int isRead
        {
            get { return getInt( "isRead" ); }
        }

        // receiveDate
        public long receiveDate
        {
            get { return getLong( "receiveDate" ); }
        }

        // messageType
        public int messageType
        {
            get { return getInt( "messageType" ); }
        }

        // appendDataType
        public int appendDataType
        {
            get { return getInt( "appendDataType" ); }
        }

        // appendDataValue1
        public int appendDataValue1
        {
            get { return getInt( "appendDataValue1" ); }
        }

        // appendDataValue2
        public int appendDataValue2
        {
            get { return getInt( "appendDataValue2" ); }
        }

        // appendDataCnt
        public int appendDataCnt
        {
            get { return getInt( "appendDataCnt" ); }
        }
    }

    // --- Message -----------------------------------------------------------------------

    public class Message : ManagerBase< Message >
    {
        /// <summary>
        /// Starts as a wrapper over a null dictionary, so message returns an object before the
        /// first fetch; each successful check replaces it with a new object.
        /// </summary>
        private static MessageList mMessageList = new MessageList( null );

        // MessageInfo message
        public static MessageList message
        {
            get { return mMessageList; }
        }

        // check Message
        public static void check( MonoBehaviour pMono )
        {
            pMono.StartCoroutine( checkCoroutine( pMono ) );
        }

        private static IEnumerator checkCoroutine( MonoBehaviour pMono )
        {
            PreCoroutine();
            WebAPI.getMessage( pMono );
            while ( !WebAPI.isDone() )
            {
                yield return null;
            }
            PostCoroutine( () =>
            {
                // Unlike Generic, the whole response is wrapped as the list, not a sub-key of it.
                // This runs only when WebAPI.mErrorCode is not positive.
                Message.mMessageList = new MessageList( WebAPI.ResponseData );
            } );
        }

        //get attached data
        public static void getAppendData( MonoBehaviour pMono, long pMessageNo )
        {
            // Calls the readCoroutine overload that takes a single message number. The response is
            // not stored here, so completion is visible only through isDone and isError.
            pMono.StartCoroutine( readCoroutine( pMono, pMessageNo ) );
        }

        private static IEnumerator readCoroutine( MonoBehaviour pMono, long pMessageNo )
        {
            PreCoroutine();
            WebAPI.getMessageAppendData( pMono, pMessageNo );
            while ( !WebAPI.isDone() )
            {
                yield return null;
            }
            PostCoroutine();
        }

        //read message
        public static void read( MonoBehaviour pMono, List< long > pMessageNoList, List< long > pAppendDataList )
        {
            // Both lists go unchanged to WebAPI.setMessageRead. Nothing here refreshes message, so
            // the cached list keeps its old read state until check runs again.
            pMono.StartCoroutine( readCoroutine( pMono, pMessageNoList, pAppendDataList ) );
        }

        private static IEnumerator readCoroutine( MonoBehaviour pMono, List< long > pMessageNoList, List< long > pAppendDataList )
        {
            PreCoroutine();
            WebAPI.setMessageRead( pMono, pMessageNoList, pAppendDataList );
            while ( !WebAPI.isDone() )
            {
                yield return null;
            }
            PostCoroutine();
        }

        // delete message
        public static void delete( MonoBehaviour pMono, List< long > pMessageNoList )
        {
            // Deleted messages stay in message until the next check replaces the list.
            pMono.StartCoroutine( deleteCoroutine( pMono, pMessageNoList ) );
        }

        private static IEnumerator deleteCoroutine( MonoBehaviour pMono, List< long > pMessageNoList )
        {
            PreCoroutine();
            WebAPI.deleteMessage( pMono, pMessageNoList );
            while ( !WebAPI.isDone() )
            {
                yield return null;
            }
            PostCoroutine();
        }

        public static string ToString()
        {
            string ret = string.Empty;
            ret += Message.mMessageList.ToString() + "\n";
            return ret;
        }
    }
}
