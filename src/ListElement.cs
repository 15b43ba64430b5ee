using UnityEngine;
using UnityEngine.UI;

public class ListElement : MonoBehaviour
{
    #region --- PUBLIC MEMBERS ---

    /// <summary>
    /// The open configuration button.
    /// </summary>
    public GameObject OpenConfigButton;

    /// <summary>
    /// Gets the title.
    /// </summary>
    /// <value>The title.</value>
    public string Title { get; private set; }

    #endregion

    #region --- SERIALIZED MEMBERS ---

    /// <summary>
    /// The text.
    /// </summary>
    [SerializeField]
    private Text _text;
    /// <summary>
    /// The description.
    /// </summary>
    [SerializeField]
    private Text _description;
    /// <summary>
    /// The raw image.
    /// </summary>
    [SerializeField]
    private RawImage _thumbnailImage;

    #endregion

    #region --- PUBLIC METHODS ---

    /// <summary>
    /// Initialize the specified title.
    /// </summary>
    /// <param name="title">Title.</param>
    public void Initialize(string title, string description = "")
    {
        Title = title;
        _text.text = title;
        _description.text = description;
        _thumbnailImage.texture = Resources.Load(title) as Texture2D;
    }

    #endregion
}
