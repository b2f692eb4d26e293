/*
 * Applies a bullet's stored damage through BattleMgr on every physics step, using the collider's
 * world bounds as the hit area. SetStatus must run before the first FixedUpdate, since battleMgr
 * is only assigned there. The from flag picks the target side: 0 hits enemies, any other value
 * hits friendlies.
 */
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class IVBullet : MonoBehaviour
{
    [SerializeField] BoxCollider col;
    [SerializeField] ParticleSystem ptcBullet;

    BattleMgr battleMgr;
    BigInteger biDmg;
    float fCrtDam;
    float Shake;
    Vector3 rotVec;
    int Vibrato;
    int iCrtRate;
    int idNumber;
    int iDamCnt;
    int from = 0;

    void FixedUpdate()
    {
        // Only the enemy path gets the ptcPlay callback, so BattleMgr can start the bullet's
        // particles; friendly hits never play them.
        if (from == 0)
            battleMgr.DamageToEnemy(col.bounds, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, Shake, Vibrato, ptcPlay);
        else
            battleMgr.DamageToFriendly(col.bounds, biDmg, fCrtDam, iCrtRate, iDamCnt);
    }

    void ptcPlay()
    {
        if (ptcBullet != null)
            ptcBullet.Play();
    }

    /// <summary>
    /// ifrom defaults to 0, so callers that omit it create enemy-damaging bullets.
    /// </summary>
    public void SetStatus(BattleMgr mgr, BigInteger bidmg, float fcrtdam, int icrtrate, int idnumber, int idamcnt, float fshake, int ivibrato, int ifrom = 0)
    {
        battleMgr = mgr;
        biDmg = bidmg;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        idNumber = idnumber;
        iDamCnt = idamcnt;
        from = ifrom;
        Shake = fshake;
        Vibrato = ivibrato;
    }
}
