/*
 * Gives each manager a done flag, an error flag and a last error code, shared by all of that
 * manager's requests. Because the fields are static in a generic class, Generic and Message each
 * get their own copy.
 */
using RS.SelvaTec;
using System;
using UnityEngine;

namespace RS
{
    public class ManagerBase< T > where T : class, new()
    {
        protected static bool mDone = false;
        protected static bool mError = false;
        protected static int mErrorCode = 0;

        protected static void PreCoroutine( Action pAction = null )
        {
            mDone = false;
            mError = false;
            pAction?.Invoke();
        }

        protected static void PostCoroutine( Action pAction = null, Action pErrorAction = null )
        {
            NextCoroutine( pAction, pErrorAction );
            mDone = true;
        }

        protected static void NextCoroutine( Action pAction = null, Action pErrorAction = null )
        {
            // Only a positive WebAPI code counts as failure. Zero or a negative code leaves mError
            // as PreCoroutine set it, and mErrorCode keeps its last value.
            int error = WebAPI.mErrorCode;
            if ( error > 0 )
            {
                mError = true;
                mErrorCode = error;
            }
            if ( mError )
            {
                pErrorAction?.Invoke();
            }
            else
            {
                pAction?.Invoke();
            }
        }

        public static bool isDone()
        {
            return mDone;
        }

        public static bool isError()
        {
            return mError;
        }

        public static int getErrorCode()
        {
            return mErrorCode;
        }
    }
}
