/*
 * Shows floating damage numbers over NPCs whenever NPCEventMaster raises OnNPCDamaged. Texts are
 * pooled: the template child is the first entry, a free entry is one whose object is inactive, and
 * a new clone is added only when every entry is busy. A hit more than 1.5 times the previous one
 * is drawn red and larger, and other hits use the template's color and fade out. Each animation
 * ends by deactivating its text, which returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DamageTextManager : MonoBehaviour
{
    private Text _damageText;
    private DamageTextManager _instance;
    private Color _startColor;
    private float _lastDamage;
    private List<Text> _textPool = new List<Text>();
    public DamageTextManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DamageTextManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // The first Text found among the children becomes the template and the first pool entry.
        _damageText = GetComponentInChildren<Text>();
    }

    void Start()
    {
        // Deactivated so the template counts as free on the first hit.
        _damageText.gameObject.SetActive(false);
        _textPool.Add(_damageText);
        _startColor = _damageText.color;

        NPCEventMaster.Instance.OnNPCDamaged += OnNpcDamaged;
    }

    void OnDestroy()
    {
        if (NPCEventMaster.Instance)
        {
            NPCEventMaster.Instance.OnNPCDamaged -= OnNpcDamaged;
        }
    }

    
    void OnNpcDamaged(CharLife charLife, GameObject gameObject ,float damage)
    {
        // Mathf.RoundToInt rounds halves to even, so 12.5 shows as 12 and 13.5 as 14.
        Show(charLife, Mathf.RoundToInt(damage));
    }

    void Show(CharLife charLife, int damage)
    {

        // Hits on the player draw no number.
        if (charLife.gameObject.CompareTag("Player"))
        {
            return;
        }

        for(int i = 0; i < _textPool.Count; i++)
        {
            if(!_textPool[i].gameObject.activeSelf)
            {
                // Places the text at the screen point of a spot two units above the damaged
                // character.
                _textPool[i].transform.position = Camera.main.WorldToScreenPoint(charLife.transform.position + Vector3.up * 2);

                // With a previous hit of 10, a 16 is shown as a super hit and a 15 is not; the
                // first hit is never super because _lastDamage starts at 0.
                if(_lastDamage > 0.1f && damage > _lastDamage * 1.5f)
                {

                    UpdateSuperText(_textPool[i], damage);
                }
                else
                {
                    UpdateText(_textPool[i], damage);

                }

                // Stored for every shown hit, whatever the target, so the next comparison is
                // always against the latest number.
                _lastDamage = damage;
                return;
            }
        }
        // Every pooled text is busy, so a new clone is made under this object and kept in the
        // pool.
        Text newText = Instantiate(_damageText, transform);
        newText.transform.position = Camera.main.WorldToScreenPoint(charLife.transform.position + Vector3.up * 2); 
        _textPool.Add(newText);
        if (_lastDamage > 0.1f && damage > _lastDamage * 1.5f)
        {
            UpdateSuperText(newText, damage);
        }
        else
        {
            UpdateText(newText, damage);

        }

        _lastDamage = damage;
    }

    void UpdateText(Text text, int damage)
    {
        text.gameObject.SetActive(true);
        text.text = damage.ToString();
        text.color = _startColor;
        Color newColor = _startColor;
        // The fade target keeps the starting color at 0.1 alpha.
        newColor.a = .1f;
        // Floats the number up 100 units over half a second.
        LeanTween.moveY(text.gameObject, text.transform.position.y + 100, 0.5f);
        // Grows to 1.3× over 0.2 s and back, then fades for 0.3 s, and only then is deactivated
        // and free again.
        LeanTween.scale(text.gameObject, text.transform.localScale * 1.3f, 0.2f).setLoopPingPong(1).setOnComplete(() => { LeanTween.colorText(text.GetComponent<RectTransform>(), newColor, 0.3f).setOnComplete(() => { text.gameObject.SetActive(false); }); });     

    }
    void UpdateSuperText(Text text, int damage)
    {
        text.gameObject.SetActive(true);
        text.text = damage.ToString();
        text.color = Color.red;
        
        LeanTween.moveY(text.gameObject, text.transform.position.y + 100, 0.5f);
        // Super hits grow to 2× and back, then are deactivated at once without a fade.
        LeanTween.scale(text.gameObject, text.transform.localScale * 2, 0.2f).setLoopPingPong(1).setOnComplete(() => { text.gameObject.SetActive(false); });       

    }
}
