/*
 * Base behaviour that looks up common components on first use and caches them. It also scales the
 * object in or out with named iTween tweens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
  public class RGMonoBehaviour : MonoBehaviour
  {
    private Rigidbody2D _rigidbody2d;
    private Rigidbody _rigidbody;
    private SpriteRenderer _spriteRenderer;
    private MeshRenderer _meshRenderer;
    private MeshFilter _meshFilter;
    private TrailRenderer _trailRenderer;
    private ParticleSystem _particleSystem;
    private Animator _animator;
    private Image _image;
    private RectTransform _rectTransform;

    /// <summary>
    /// Each getter calls GetComponent only while its cached field is null. If the component is
    /// missing, null is returned and the lookup is repeated on every access.
    /// </summary>
    protected Rigidbody2D rigidbody2d
    {
      get { return _rigidbody2d ?? (_rigidbody2d = GetComponent<Rigidbody2D>()); }
    }

    protected Rigidbody rigidbody
    {
      get { return _rigidbody ?? (_rigidbody = GetComponent<Rigidbody>()); }
    }

    protected SpriteRenderer spriteRenderer
    {
      get { return _spriteRenderer ?? (_spriteRenderer = GetComponent<SpriteRenderer>()); }
    }

    protected MeshRenderer meshRenderer
    {
      get { return _meshRenderer ?? (_meshRenderer = GetComponent<MeshRenderer>()); }
    }

    protected MeshFilter meshFilter
    {
      get { return _meshFilter ?? (_meshFilter = GetComponent<MeshFilter>()); }
    }

    protected TrailRenderer trailRenderer
    {
      get { return _trailRenderer ?? (_trailRenderer = GetComponent<TrailRenderer>()); }
    }

    /// <summary>
    /// The new keyword hides the inherited Component member of the same name.
    /// </summary>
    protected new ParticleSystem particleSystem
    {
      get { return _particleSystem ?? (_particleSystem = GetComponent<ParticleSystem>()); }
    }

    protected Animator animator
    {
      get { return _animator ?? (_animator = GetComponent<Animator>()); }
    }

    protected Image image
    {
      get { return _image ?? (_image = GetComponent<Image>()); }
    }

    public RectTransform rectTransform
    {
      get { return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>()); }
    }

    /// <summary>
    /// Both ease types stay at the enum's default value unless a subclass assigns them before
    /// scaling.
    /// </summary>
    protected iTween.EaseType scaleInEase;
    protected iTween.EaseType scaleOutEase;

    /// <summary>
    /// Scales the object up to unit scale.
    /// </summary>
    public void ScaleIn(float time)
    {
      ScaleIn(time, Vector3.one);
    }

    public void ScaleIn(float time, Vector3 scale)
    {
      // Stops any running scale-out so the two named tweens never act on the scale at the same
      // time. ScaleOut does the same to ScaleIn.
      iTween.StopByName(gameObject, "ScaleOut");
      iTween.ScaleTo(gameObject,
        iTween.Hash("name", "ScaleIn", "scale", scale, "time", time, "easetype", scaleInEase));
    }

    /// <summary>
    /// Shrinks the object to zero scale. The object stays active.
    /// </summary>
    public void ScaleOut(float time)
    {
      iTween.StopByName(gameObject, "ScaleIn");
      iTween.ScaleTo(gameObject,
        iTween.Hash("name", "ScaleOut", "scale", Vector3.zero, "time", time, "easetype", scaleOutEase));
    }
  }
}
