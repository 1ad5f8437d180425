/*
 * Fetches the server's generic data sections over WebAPI and keeps each one as a static wrapper
 * object that the rest of the game reads through static properties. A caller starts check on some
 * MonoBehaviour. The coroutine resets this manager's done and error flags, issues the request and
 * waits frame by frame until WebAPI reports completion. Then, only when no error is recorded, it
 * rebuilds each section whose key is present and non-null in WebAPI.ResponseData. Replacing the
 * basic, offense party and defense party sections also pushes their values into Barracks, Plant
 * and Defense. Callers learn the result by polling isDone and isError, which Generic inherits from
 * ManagerBase<Generic>.
 */
using RS.SelvaTec;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RS
{
    /// <summary>
    /// All members are static. isDone and isError come from ManagerBase&lt;Generic&gt; and describe
    /// the most recent check.
    /// </summary>
    public class Generic : ManagerBase<Generic>
    {
        /// <summary>
        /// Every section starts as a wrapper over a null dictionary, so each property returns an
        /// object, not null, even before the first successful check. A later check assigns a whole
        /// new object rather than updating this one, so any reference a caller kept still points at
        /// the old data.
        /// </summary>
        private static GenericBasic mBasic = new GenericBasic(null);
        private static GenericJewel mJewel = new GenericJewel(null);
        private static GenericFriend mFriend = new GenericFriend(null);
        private static GenericPvP mPvP = new GenericPvP(null);
        private static GenericTroops mTroops = new GenericTroops(null);
        private static GenericGuardian mGuardian = new GenericGuardian(null);
        private static GenericCrystal mCrystal = new GenericCrystal(null);
        private static GenericWeapon mWeapon = new GenericWeapon(null);
        private static GenericWeaponMaterial mWeaponMaterial = new GenericWeaponMaterial(null);
        private static GenericEvolutionMaterial mEvolutionMaterial = new GenericEvolutionMaterial(null);
        private static GenericTicket mTicket = new GenericTicket(null);
        private static GenericLoginBonus mLoginBonus = new GenericLoginBonus(null);
        private static GenericMessage mMessage = new GenericMessage(null);
        private static GenericHelper mHelper = new GenericHelper(null);
        private static GenericProfile mProfile = new GenericProfile(null);
        private static GenericInfo mInfo = new GenericInfo(null);
        private static GenericFeed mFeed = new GenericFeed(null);
        private static GenericOffenseParty mOffenseParty = new GenericOffenseParty(null);
        private static GenericDefenseParty mDefenseParty = new GenericDefenseParty(null);
        private static GenericSlot mSlot = new GenericSlot(null);
        private static GenericSetting mSetting = new GenericSetting(null);

        public static GenericBasic Basic
        {
            get { return mBasic; }
        }

        public static GenericJewel Jewel
        {
            get { return mJewel; }
        }

        public static GenericFriend Friend
        {
            get { return mFriend; }
        }

        public static GenericPvP PvP
        {
            get { return mPvP; }
        }

        public static GenericTroops Troops
        {
            get { return mTroops; }
        }

        public static GenericGuardian Guardian
        {
            get { return mGuardian; }
        }

        public static GenericCrystal Crystal
        {
            get { return mCrystal; }
        }

        public static GenericWeapon Weapon
        {
            get { return mWeapon; }
        }

        public static GenericWeaponMaterial WeaponMaterial
        {
            get { return mWeaponMaterial; }
        }

        public static GenericEvolutionMaterial EvolutionMaterial
        {
            get { return mEvolutionMaterial; }
        }

        public static GenericTicket Ticket
        {
            get { return mTicket; }
        }

        public static GenericLoginBonus LoginBonus
        {
            get { return mLoginBonus; }
        }

        public static GenericMessage Message
        {
            get { return mMessage; }
        }

        public static GenericHelper Helper
        {
            get { return mHelper; }
        }

        public static GenericProfile Profile
        {
            get { return mProfile; }
        }

        public static GenericInfo Info
        {
            get { return mInfo; }
        }

        public static GenericFeed Feed
        {
            get { return mFeed; }
        }

        public static GenericOffenseParty OffenseParty
        {
            get { return mOffenseParty; }
        }

        public static GenericDefenseParty DefenseParty
        {
            get { return mDefenseParty; }
        }

        public static GenericSlot Slot
        {
            get { return mSlot; }
        }

        public static GenericSetting Setting
        {
            get { return mSetting; }
        }

        // -- Util ----------------------------------------------------------------------

        // Chk Generic Key.
        private static bool chkKey( string pKey )
        {
            // A missing key and a key mapped to null are handled alike: both are logged and
            // reported as false, so the caller keeps the section it already has.
            if ( !WebAPI.ResponseData.ContainsKey( pKey ) )
            {
                Debug.Log( "generic[" + pKey + "] not found" );
                return false;
            }

            if ( WebAPI.ResponseData[ pKey ] == null )
            {
                Debug.Log( "generic[" + pKey + "] is null" );
                return false;
            }

            return true;
        }

        // get Generic Dictionary value.
        private static Dictionary< string, object > getKey( string pKey )
        {
            // The cast is unchecked: any value that is not a Dictionary<string, object> throws
            // InvalidCastException, so call this only after chkKey has returned true.
            return ( Dictionary< string, object > )WebAPI.ResponseData[ pKey ];
        }

        // -- request --------------------------------------------------------------------------------

        // check Generic
        public static void check( MonoBehaviour pMono, string pKeys, int pNoCache = 0 )
        {
            // Returns at once. The request runs as a coroutine owned by pMono, so it stops if
            // pMono is destroyed or its GameObject is deactivated, and isDone then stays false.
            // pKeys and pNoCache go unchanged to WebAPI.chkGeneric.
            pMono.StartCoroutine( checkCoroutine( pMono, pKeys, pNoCache ) );
        }

        private static IEnumerator checkCoroutine( MonoBehaviour pMono, string pKeys, int pNoCache = 0 )
        {
            // Clears done and error before the request so a poller never sees the previous call's
            // outcome; the stored error code itself is not cleared.
            PreCoroutine();
            WebAPI.chkGeneric( pMono, pKeys, pNoCache );
            // yield return null resumes on the next frame, so WebAPI is polled once per frame
            // until its request completes.
            while ( !WebAPI.isDone() )
            {
                yield return null;
            }

            // PostCoroutine runs this block only when WebAPI.mErrorCode is not positive, and it
            // sets isDone only after the block returns. An exception thrown inside the block, such
            // as a failed cast in getKey, therefore leaves isDone false.
            PostCoroutine( () =>
            {
                // WebAPI.isError is a separate signal from the error code, so either one keeps
                // every section unchanged.
                if ( !WebAPI.isError() )
                {
                    // Each section is replaced independently, so a response that carries only some
                    // keys updates just those and leaves the rest as they were.
                    if ( chkKey( "basic" ) )
                    {
                        Generic.mBasic = new GenericBasic( getKey( "basic" ) );
                        if ( Generic.mBasic != null )
                        {
                            // Integer flags become bools by a nonzero test: barracksFlg 0 gives
                            // false, and 1 or 2 give true. The two plant product flags passed to
                            // InitProduct below go through as stored integers.
                            Barracks.InitLvlup( mBasic.Barracks, mBasic.barracksFlg != 0 ? true : false, mBasic.barracksLvCost );
                            Plant.InitLvlup( mBasic.Plant, mBasic.plantFlg != 0 ? true : false, mBasic.plantLvcost );
                            Defense.InitLvlup( mBasic.Defense, mBasic.defenseFlg != 0 ? true : false, mBasic.defenseLvCost );
                            Plant.InitProduct( mBasic.plantCrystal, mBasic.plantCrystalFlg, mBasic.plantCoin, mBasic.plantCoinFlg );
                        }
                    }

                    if ( chkKey( "jewel" ) )
                    {
                        Generic.mJewel = new GenericJewel( getKey( "jewel" ) );
                    }
                    if ( chkKey( "pvp" ) )
                    {
                        Generic.mPvP = new GenericPvP( getKey( "pvp" ) );
                    }
                    if ( chkKey( "friend" ) )
                    {
                        Generic.mFriend = new GenericFriend( getKey( "friend" ) );
                    }
                    if ( chkKey( "troops" ) )
                    {
                        Generic.mTroops = new GenericTroops( getKey( "troops" ) );
                    }
                    if ( chkKey( "guardian" ) )
                    {
                        Generic.mGuardian = new GenericGuardian( getKey( "guardian" ) );
                    }
                    if ( chkKey( "crystal" ) )
                    {
                        Generic.mCrystal = new GenericCrystal( getKey( "crystal" ) );
                    }
                    if ( chkKey( "weapon" ) )
                    {
                        Generic.mWeapon = new GenericWeapon( getKey( "weapon" ) );
                    }
                    if ( chkKey( "weaponMaterial" ) )
                    {
                        Generic.mWeaponMaterial = new GenericWeaponMaterial( getKey( "weaponMaterial" ) );
                    }
                    if ( chkKey( "evolutionMaterial" ) )
                    {
                        Generic.mEvolutionMaterial = new GenericEvolutionMaterial( getKey( "evolutionMaterial" ) );
                    }
                    if ( chkKey( "ticket" ) )
                    {
                        Generic.mTicket = new GenericTicket( getKey( "ticket" ) );
                    }
                    if ( chkKey( "msg" ) )
                    {
                        Generic.mMessage = new GenericMessage( getKey( "msg" ) );
                    }
                    if ( chkKey( "helper" ) )
                    {
                        Generic.mHelper = new GenericHelper( getKey( "helper" ) );
                    }
                    if ( chkKey( "profile" ) )
                    {
                        Generic.mProfile = new GenericProfile( getKey( "profile" ) );
                    }
                    if ( chkKey( "info" ) )
                    {
                        Generic.mInfo = new GenericInfo( getKey( "info" ) );
                    }
                    if ( chkKey( "loginBonus" ) )
                    {
                        Generic.mLoginBonus = new GenericLoginBonus( getKey( "loginBonus" ) );
                    }
                    if ( chkKey( "feed" ) )
                    {
                        Generic.mFeed = new GenericFeed( getKey( "feed" ) );
                    }
                    if ( chkKey( "offenseParty" ) )
                    {
                        Generic.mOffenseParty = new GenericOffenseParty( getKey( "offenseParty" ) );
                        if ( Generic.mOffenseParty != null )
                        {
                            // Barracks.InitPartyList runs only when the offenseParty key is
                            // present and non-null in this response.
                            Barracks.InitPartyList( Generic.mOffenseParty );
                        }
                    }
                    if ( chkKey( "defenseParty" ) )
                    {
                        Generic.mDefenseParty = new GenericDefenseParty( getKey( "defenseParty" ) );
                        if ( Generic.mOffenseParty != null )
                        {
                            // Defense.InitWaveList receives the defense parties only when the
                            // defenseParty key is present and non-null.
                            Defense.InitWaveList( Generic.mDefenseParty );
                        }
                    }
                    if ( chkKey( "slot" ) )
                    {
                        Generic.mSlot = new GenericSlot( getKey( "slot" ) );
                    }
                    if ( chkKey( "setting" ) )
                    {
                        Generic.mSetting = new GenericSetting( getKey( "setting" ) );
                    }
                }
            } );
        }

        public static string ToString()
        {
            // Joins every section's text, one section per line, with a newline after the last one
            // as well. It is static and is called on the type as Generic.ToString().
            string ret = string.Empty;
            ret += Generic.mBasic.ToString() + "\n";
            ret += Generic.mJewel.ToString() + "\n";
            ret += Generic.mFriend.ToString() + "\n";
            ret += Generic.mPvP.ToString() + "\n";
            ret += Generic.mTroops.ToString() + "\n";
            ret += Generic.mGuardian.ToString() + "\n";
            ret += Generic.mCrystal.ToString() + "\n";
            ret += Generic.mWeapon.ToString() + "\n";
            ret += Generic.mWeaponMaterial.ToString() + "\n";
            ret += Generic.mEvolutionMaterial.ToString() + "\n";
            ret += Generic.mTicket.ToString() + "\n";
            ret += Generic.mLoginBonus.ToString() + "\n";
            ret += Generic.mMessage.ToString() + "\n";
            ret += Generic.mHelper.ToString() + "\n";
            ret += Generic.mProfile.ToString() + "\n";
            ret += Generic.mInfo.ToString() + "\n";
            ret += Generic.mFeed.ToString() + "\n";
            ret += Generic.mOffenseParty.ToString() + "\n";
            ret += Generic.mDefenseParty.ToString() + "\n";
            ret += Generic.mSlot.ToString() + "\n";
            ret += Generic.mSetting.ToString() + "\n";
            return ret;
        }
    }
}
