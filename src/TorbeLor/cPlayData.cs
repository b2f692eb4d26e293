using System;
using System.Globalization;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    // 유저가 가지고 있는 게임 데이터 
    [Serializable]
    public class cPlayData : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Base of the key in pd.es3. The server number is appended, as in the other per-server
        /// saves.
        /// </summary>
        public const string PrefsKey = "PlayDatas";
        public int server; // 유저의 서버 번호
        public string userCode; // 고유키
        public string playerName; // 플레이어 닉네임
        public int playerIcon; // 플레이어 아이콘 번호
        public int playerTitle; // 플레이어 칭호 번호
        public int playerLv; // 플레이어 레벨
        public BigInteger playerExp; // 플레이어 경험치
        [SerializeField] protected string _playerExp;
        public int clearStage; // 클리어한 스테이지   
        public int curStage; // 진행중인 스테이지
        // 스킬 프리셋
        public int usePreset; // 사용한 프리셋 아이디
        /// <summary>
        /// Six presets of four slots each. A value of -1 marks an empty slot. Because the
        /// serializer cannot write jagged arrays, they are copied into skillPreset1 to skillPreset6
        /// on save.
        /// </summary>
        public int[][] skillPresets;
        // 직렬화를 위한 추가 변수
        [SerializeField] protected int[] skillPreset1;
        [SerializeField] protected int[] skillPreset2;
        [SerializeField] protected int[] skillPreset3;
        [SerializeField] protected int[] skillPreset4;
        [SerializeField] protected int[] skillPreset5;
        [SerializeField] protected int[] skillPreset6;
        // 펫 프리셋
        public int usePetPreset; // 사용한 펫 프리셋 아이디
        /// <summary>
        /// Uses the same six-by-four layout and the same -1 empty marker as skillPresets, and is
        /// mirrored into petPreset1 to petPreset6.
        /// </summary>
        public int[][] petPresets;
        // 직렬화를 위한 추가 변수
        [SerializeField] protected int[] petPreset1;
        [SerializeField] protected int[] petPreset2;
        [SerializeField] protected int[] petPreset3;
        [SerializeField] protected int[] petPreset4;
        [SerializeField] protected int[] petPreset5;
        [SerializeField] protected int[] petPreset6;
        // 착용중인 장비
        public int weapon, cape, hat, shoes, earring, necklace, ring; // 장비핵심 슬롯
        public int gachaWeaponLv; // 무기 가챠 레벨
        public int gachaWeaponExp; // 무기 가챠 경험치
        public int gachaWeaponReward; // 무기 경험치가 우연찮게 넘쳤을때 오버헤드 보정
        public int gachaArmorLv; // 방어구 가챠 레벨
        public int gachaArmorExp; // 방어구 가챠 경험치
        public int gachaArmorReward; // 방어구 경험치가 우연찮게 넘쳤을때 오버헤드 보정
        public int gachaAccLv; // 장신구 가챠 레벨
        public int gachaAccExp; // 장신구 가챠 경험치
        public int gachaAccReward; // 장신구 경험치가 우연찮게 넘쳤을때 오버헤드 보정
        // 광고제거
        public bool adRemove;
        public bool forceOverwrite; // 서버에 데이터 강제로 덮어쓰는 플래그
        public DateTime lastTime; // 마지막 저장 시간
        [SerializeField] protected string _lastTime;
        public bool stageRepeat; // 스테이지 반복 여부

        /// <summary>
        /// Each new profile gets a random hex user code and a name made of "Jelly" plus a hex code
        /// below 65536. Presets and equipment start empty at -1, and gacha levels start at 1.
        /// </summary>
        public cPlayData()
        {       
            userCode = FormatString.TextHex(UnityEngine.Random.Range(0, 10000000)); // 유저코드를 작성
            playerName = $"Jelly" + FormatString.TextHex(UnityEngine.Random.Range(0, 65536)); // 기본 닉네임 형식은 Jelly + 16진수 코드
            playerIcon = 1;
            playerTitle = 57;            
            playerLv = 1;
            // 스킬 프리셋
            skillPresets = new[] { new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 } };
            // 펫 프리셋
            petPresets = new[] { new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 } };
            // 착용 장비
            weapon = -1; cape = -1; hat = -1; shoes = -1; earring = -1; necklace = -1; ring = -1;
            gachaWeaponLv = 1;
            gachaArmorLv = 1;
            gachaAccLv = 1;
            stageRepeat = false;
        }

        /// <summary>
        /// Saves under the key for the object's own server field. Load, in contrast, takes the
        /// server as a parameter.
        /// </summary>
        public void Save()
        {
            lastTime = TimeUtils.Now();
            lastTime.AddSeconds(2);
            OnBeforeSerialize();
            ES3.Save<cPlayData>(FormatString.CombineAllString(PrefsKey, server.ToString()), this, "pd.es3");
        }
        /// <summary>
        /// Same as Save, but with a time supplied by the caller instead of the current time.
        /// </summary>
        public void SaveDate(DateTime savetime)
        {
            lastTime = savetime;
            OnBeforeSerialize();
            ES3.Save<cPlayData>(FormatString.CombineAllString(PrefsKey, server.ToString()), this, "pd.es3");
        }

        /// <summary>
        /// If no entry exists for the server, a new default profile is written first.
        /// OnAfterDeserialize must run before the BigInteger, preset and time fields can be used.
        /// </summary>
        public static cPlayData Load(int iserver)
        {            
            var _prefkey = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            if (!ES3.KeyExists(_prefkey, "pd.es3")) ES3.Save<cPlayData>(_prefkey, new cPlayData(), "pd.es3");            
            cPlayData outdata = ES3.Load<cPlayData>(_prefkey, "pd.es3");            
            outdata.OnAfterDeserialize();
            return outdata;
        }

        // 직렬화 직전에 호출
        public void OnBeforeSerialize()
        {
            _playerExp = playerExp.ToString();

            // 스킬 프리셋 직렬화를 위한 정보 입력
            if (skillPresets != null)
            {
                // Copies assume exactly six presets. With fewer entries, this would throw
                // IndexOutOfRangeException.
                skillPreset1 = skillPresets[0];
                skillPreset2 = skillPresets[1];
                skillPreset3 = skillPresets[2];
                skillPreset4 = skillPresets[3];
                skillPreset5 = skillPresets[4];
                skillPreset6 = skillPresets[5];
            }
            // 펫 프리셋 직렬화를 위한 정보 입력
            if (petPresets != null)
            {
                petPreset1 = petPresets[0];
                petPreset2 = petPresets[1];
                petPreset3 = petPresets[2];
                petPreset4 = petPresets[3];
                petPreset5 = petPresets[4];
                petPreset6 = petPresets[5];
            }

            _lastTime = lastTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        // 역직렬화 후에 호출
        public void OnAfterDeserialize()
        {
            // An empty experience string loads as 0.
            if (!string.IsNullOrEmpty(_playerExp)) playerExp = System.Numerics.BigInteger.Parse(_playerExp);
            else playerExp = 0;
            _playerExp = null;

            // 역직렬화 후 정보 입력
            if (skillPreset1 != null)
            {
                skillPresets = new int[6][];
                skillPresets[0] = skillPreset1;
                skillPresets[1] = skillPreset2;
                skillPresets[2] = skillPreset3;
                skillPresets[3] = skillPreset4;
                skillPresets[4] = skillPreset5;
                skillPresets[5] = skillPreset6;
                // 역직렬화에 사용한 변수는 초기화
                skillPreset1 = null;
                skillPreset2 = null;
                skillPreset3 = null;
                skillPreset4 = null;
                skillPreset5 = null;
                skillPreset6 = null;
            }
            // 펫 프리셋 역직렬화 후 정보 입력
            if (petPreset1 != null)
            {
                petPresets = new int[6][];
                petPresets[0] = petPreset1;
                petPresets[1] = petPreset2;
                petPresets[2] = petPreset3;
                petPresets[3] = petPreset4;
                petPresets[4] = petPreset5;
                petPresets[5] = petPreset6;
                // 역직렬화에 사용한 변수는 초기화
                petPreset1 = null;
                petPreset2 = null;
                petPreset3 = null;
                petPreset4 = null;
                petPreset5 = null;
                petPreset6 = null;
            }

            if (!string.IsNullOrEmpty(_lastTime)) lastTime = DateTime.ParseExact(_lastTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _lastTime = null;

            // A stage of zero or below, such as a new or blank save, is set to the first stage id,
            // 101.
            if (!(curStage > 0))
                curStage = 101;
        }
    }
}
