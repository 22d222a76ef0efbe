/*
 * Tags a UI element with a ColorType key, and with flags choosing which of its Image, Button
 * normal color, Text or Outline a color scheme applies to. SetColor and GetColorData write and
 * read the color through those components. SetStateOutLine and GetStateOutLine do the same for the
 * Outline toggle. Start destroys the component in play mode, so these methods act only until Start
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIColorScheme : MonoBehaviour {
    /// <summary>
    /// GetKeyUIColor returns the entry's name, so renaming an entry changes the key it reports.
    /// </summary>
    public enum ColorType
    {
        None = 0,
        CharacterPanel = 1,
        CircleMap = 2,
        Vehicle = 3,
        MobileJoystick = 4,
        SliderAchivment = 5,
        SliderLoadingMenu = 6,
        SliderLoadingGame = 7,
        SliderSettings = 8,
        SettingsRowDown = 9,
        TextLoadingMenu = 10,
        TextPatrons = 11,
        TextMain = 12,
        TextOnSliderOnAchive = 13,
        SliderOnProgressBarBack = 14,
        SliderProgressBarFore = 15,
        LeaderboardLabel = 16,
        SliderBackGroundLoadingGame = 17,
        TextPointCharPanel = 18,
		VehicleButtonNormal = 19,
		hintStayOutLine = 20,
    }
    public ColorType colorType;
    public bool colorImage;
    public bool colorButtonNormal;
    public bool colorText;

    public bool setOutText;

    public string GetKeyUIColor()
    {
        return colorType.ToString();
    }

    public void SetKeyUIColor(string key)
    {
    }
    
    public void SetColor( Color color )
    {
        // Each enabled flag is applied in turn; a missing component is reported with its hierarchy
        // path, and a call with no flag set is reported too.
        bool itsActiveCheckBox = false;
        if ( colorImage )
        {
            if ( !GetComponent<Image>() )
            {
                print("Not find Image " + GetPathFromRoot(transform));
            }
            GetComponent<Image>().color = color;
            itsActiveCheckBox = true;
        }

        if ( colorButtonNormal )
        {
            if ( !GetComponent<Button>() )
            {
                print("Not find button " + GetPathFromRoot(transform));
            }
            // ColorBlock is a struct, so it is copied, changed and assigned back for the button to
            // take the new normal color.
            ColorBlock colorBlock = GetComponent<Button>().colors;
            colorBlock.normalColor = color;
            GetComponent<Button>().colors = colorBlock;
            itsActiveCheckBox = true;
        }

        if ( colorText )
        {
            if ( !GetComponent<Text>() )
            {
                print("Not find Text " + GetPathFromRoot(transform));
            }
            GetComponent<Text>().color = color;
            itsActiveCheckBox = true;
        }
        if ( !itsActiveCheckBox )
        {
            print("Not find active checkBox " + GetPathFromRoot(transform));
        }
    }

    public void SetStateOutLine( bool stateOutLine )
    {
        // Does nothing when setOutText is off; a missing Outline is logged as an error and left
        // alone.
        if(setOutText)
        {
            if(!GetComponent<Outline>())
            {
                Debug.LogError("Not find Text " + GetPathFromRoot(transform));
                return;
            }
            GetComponent<Outline>().enabled = stateOutLine;
        }
    }

    public Color GetColorData()
    {
        bool itsActiveCheckBox = false;
        // White is returned when no flag is set; with several set, the last read wins, so Text
        // beats Button, which beats Image.
        Color colorData = Color.white;
        if (colorImage)
        {
            if (!GetComponent<Image>())
            {
                print("Not find Image " + GetPathFromRoot(transform));
            }
            colorData = GetComponent<Image>().color;
            itsActiveCheckBox = true;
        }

        if (colorButtonNormal)
        {
            if (!GetComponent<Button>())
            {
                print("Not find button " + GetPathFromRoot(transform));
            }
            colorData = GetComponent<Button>().colors.normalColor;
            itsActiveCheckBox = true;
        }

        if (colorText)
        {
            if (!GetComponent<Text>())
            {
                print("Not find Text " + GetPathFromRoot(transform));
            }
            colorData = GetComponent<Text>().color;
            itsActiveCheckBox = true;
        }
        if (!itsActiveCheckBox)
        {
            print("Not find active checkBox " + GetPathFromRoot(transform));
        }
        return colorData;
    }

    public bool GetStateOutLine()
    {
        // False when setOutText is off or no Outline is found.
        bool stateOutLine = false;
        if (setOutText)
        {
            if (!GetComponent<Outline>())
            {
                Debug.LogError("Not find Text " + GetPathFromRoot(transform));
                return false;
            }
            stateOutLine = GetComponent<Outline>().enabled;
        }
        return stateOutLine;
    }

    private void Start()
    {
        Destroy(this);
    }
    private string GetPathFromRoot(Transform trObject)
    {
        // Walks up the parents and joins the names with backslashes, giving Canvas\Panel\Label for
        // a Label under Panel under Canvas.
        string path = trObject.name;
        Transform ancestor = trObject.parent;
        while ( ancestor != null )
        {
            path = ancestor.name + "\\" + path;
            ancestor = ancestor.parent;
        }
        return path;
    }
}
