using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using evrovel.unity;
using evrovel.unity.linq;

public partial class GUI_TownB_GuardianStatus : GUI_TownB_Contents
{
    #region private class members

    [System.Serializable]
    partial class TitleInfo
    {
        public UILabel name;
        public UISprite element;
        public UISprite background;
        public void setInfo(Share.GuardianInformation guardian)
        {
            name.text = guardian.Name;
            element.spriteName = GUI_SpriteName.instance.GetElementType(guardian.element);
        }
    }

    [System.Serializable]
    partial class StatusInfo
    {
        public UISprite img;
        public UISprite element;
        public UILabel hp;
        public UILabel attack;
        public UILabel speed;
        public void setInfo(Share.GuardianInformation guardian)
        {
            img.spriteName = GUI_SpriteName.instance.GetGuardianSlotImage(guardian.guardianNo);
            element.spriteName = GUI_SpriteName.instance.GetElementType(guardian.element);

            var data = guardian.guardiaoData.ParamInfo;
            var withPlus = "{0}({1}{2})";
            var plain = "{0}";
            hp.text = string.Format(data.FixedHp != 0 ? withPlus : plain, data.BaseHp, data.FixedHp >= 0 ? "+" : "-", Mathf.Abs(data.FixedHp));
            attack.text = string.Format(data.FixedAtk != 0 ? withPlus : plain, data.BaseAtk, data.FixedAtk >= 0 ? "+" : "-", Mathf.Abs(data.FixedAtk));
            speed.text = string.Format(data.FixedDef != 0 ? withPlus : plain,
                         getSpeedString(data.BaseDef), data.FixedDef >= 0 ? "+" : "-", getSpeedString(Mathf.Abs(data.FixedDef)));
        }

        string getSpeedString(float speed)
        {
            var val = Mathf.RoundToInt(speed * 100);
            if (val > 9999)
            {
                val = 9999;
            }

            return val.ToString();
        }
    }

    [System.Serializable]
    partial class SkillInfo
    {
        public UILabel name;
        public UILabel text;
        public int skillIndex = 0;
        public void setInfo(Share.GuardianInformation guardian)
        {
            var data = guardian.guardiaoData.ParamInfo.GetSkillParameterInformation(skillIndex);
            if(data != null)
            {
                name.text = data.skill_name;
                text.text = data.FormattedText(guardian.model.param.guardian_level);
            }
            else
            {
                name.text = "なし";
                text.text = string.Empty;
            }
        }
    }

    #endregion private class members

    [SerializeField]
    TitleInfo _title;

    [SerializeField]
    GUI_TownB_Lock _lock;

    [SerializeField]
    StatusInfo _status;

    [SerializeField]
    Transform _model_parent;

    [SerializeField]
    SkillInfo[] _skill_info;

    [SerializeField]
    UILabel _count;

    [SerializeField]
    UIWidget _scroller;

    float _rotation_y = 0.0f;

    SwipeBossBase _model_prefab = null;
    Transform _model;
    Vector3 _screen_touch_pos = Vector3.zero;
    bool _is_dragging = false;
    Share.GuardianInformation _guardian;

    public Share.GuardianInformation guardian
    {
        get { return _guardian; }
        set
        {
            _guardian = value;

            _title.setInfo(_guardian);
            _count.text = string.Format("{0}体所持", ShareDefenseDB.ins.GetStoreNumOfGuardian(_guardian.guardianNo));

            _lock.isLocked = guardian.guardiaoData.IsLocked;

            _status.setInfo(_guardian);

            foreach(var skill in _skill_info)
            {
                skill.setInfo(_guardian);
            }
        }
    }

    public void            show(Share.GuardianData data, bool fIsVisibleLockButton = true)
    {
        if(data == null)
        {
            return;
        }
        _lock.gameObject.SetActive(fIsVisibleLockButton);

        guardian = data.GuardianInfo;

        ShareFlagDB.instance.RemoveGuardianDataNewFlag(data.UniqNo);

        controller.Open(GUIEnum.MainContents.GuardianStatus);
    }

    #region override

    IEnumerator delayCoroutine(System.Action action)
    {
        yield return null;

        action();
    }

    #endregion override

    public void setLayer(Transform parent, int layer)
    {
        parent.gameObject.layer = layer;

        var childCount = parent.childCount;
        for (var i = 0; i < childCount; i++)
        {
            var child = parent.GetChild(i);
            setLayer(child, layer);
        }
    }

    #region life cycle
    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel parent)
    {
        var spr = _title.background;
        spr.leftAnchor.target = layout.headerTransform;
        spr.rightAnchor.target = layout.headerTransform;
        spr.topAnchor.target = layout.headerTransform;
        var pos = spr.transform.localPosition;
        pos.z = -2000.0f;
        spr.transform.localPosition = pos;

        _scroller.rightAnchor.target = layout.middleTransform;
        _scroller.bottomAnchor.target = layout.middleTransform;
        _scroller.topAnchor.target = layout.middleTransform;
        pos = _scroller.transform.localPosition;
        pos.z = -2000.0f;
        _scroller.transform.localPosition = pos;
    }

    void Start()
    {
        _lock.onClickedEvt += (bool isLock) =>
        {
            if(guardian == null)
            {
                return;
            }
            GUI_ServerCommunicate.Instance.communicating = true;
            ShareDefenseDB.ins.LockGuardianAsync(guardian.guardiaoData.UniqNo, isLock, (result, ret) => {
                GUI_ServerCommunicate.Instance.communicating = false;
                if(ret != Share.SERVER_CODE.OK)
                {
                    var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    alert.thisWindow.panelDepth = controller.panel.depth - 1;
                    GUI_TownB_AlertWindowEx.Instance.backDepth = -2000.0f;
                    alert.showServerCommonError(0, ret, null);
                    return;
                }
                _lock.updateLockState(result);
            });
        };
    }

    void OnEnable()
    {
        _screen_touch_pos = Input.mousePosition;

        GUI_ServerCommunicate.Instance.transform.localPosition = new Vector3(0.0f, 0.0f, -2000.0f);

        var l_p = controller.side.transform.localPosition;
        l_p.z = -2000;
        controller.side.transform.localPosition = l_p;
    }

    bool _is_start_rotation = false;

    void Update()
    {
        if(!_is_start_rotation && _model != null)
        {
            StartCoroutine(delayCoroutine(() =>
            {
                _model.localPosition = Vector3.zero;
                _model.localScale = Vector3.one;
                _model.localRotation = Quaternion.Euler(Vector3.zero);
            }));
            _is_start_rotation = true;
        }

        if(_is_dragging == false)
        {
            if (_model != null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _screen_touch_pos = Input.mousePosition;
                }
                if (Input.GetMouseButton(0))
                {
                    var diff = Input.mousePosition - _screen_touch_pos;
                    _rotation_y -= diff.x / 10.0f;

                    _model.localRotation = Quaternion.Euler(0.0f, _rotation_y, 0.0f);

                    _screen_touch_pos = Input.mousePosition;
                }
            }
        }
    }

    void OnDisable()
    {
        _is_start_rotation = false;
        _lock.hideLabel();
        _lock.gameObject.SetActive(true);

        disposeModel();
        GUI_ServerCommunicate.Instance.transform.localPosition = Vector3.zero;

        var l_p = controller.side.transform.localPosition;
        l_p.z = 0;
        controller.side.transform.localPosition = l_p;
    }

    override protected  void showing()
    {
        loadModel();
    }

    #endregion life cycle

    void loadModel()
    {
        Utils.DestroyAllChildren(_model_parent);
        _rotation_y = 0.0f;
        _is_dragging = true;
        GUI_TownB_Properties.Instance.isButtonUse = false;

        ShareDefenseDB.ins.LoadGuardianAssetAsync(_guardian.guardianNo, (prefab) => {

            _is_dragging = false;
            GUI_TownB_Properties.Instance.isButtonUse = true;

            _model_prefab = prefab;
            _model = prefab.transform;

            CityMain.setExitEvent(disposeModel);

            var guardian_layer = LayerMask.NameToLayer("GUI");
            setLayer(_model, guardian_layer);

            _model.parent = _model_parent;

            // ラインシェーダのサイズ調整
            var mesh_body = _model.findFirstChild((t) => t.name == "Mesh_Body", true);
            if (mesh_body != null)
            {
                var smr = mesh_body.GetComponent<SkinnedMeshRenderer>();
                var materials = smr.materials;
                var index = materials.kgIndexOf(material => System.Text.RegularExpressions.Regex.IsMatch(material.shader.name, "Guardian Line"));
                if (0 <= index)
                {
                    var material = smr.materials[index];
                    
                    // ラインサイズを変更する
                    material.SetFloat("_LineSize", 0.007f);

                    // モデルにマテリアルを再設定
                    smr.materials[index] = material;
                }
            }
        });
    }

    void disposeModel()
    {
        if (_model_prefab != null)
        {
            GameObject.Destroy(_model_prefab.gameObject);
            _model_prefab = null;
            _model = null;
        }

        CityMain.setExitEvent(null);
    }

}
