using UnityEngine;

/// <summary>
/// Each property is stored in the game's save file under the tag "cardClass" + cardName + property
/// name, so changing cardName points to different saved data.
/// </summary>
public class CardClass {
	//IMPORTANT NOTICE: IS YOU CHANGE THIS CLASS - YOU MUST ALSO CHANGE THE CONSTRUCTOR FOR PROPER LOAD
	public string cardName; // Changing cardName will also change the data saved, (since it is used in an ES2 tag) Use the rename function to save it permanantly.
    private string _cardDescription = "The card description goes here";
    private int _value;
    private bool _isStaple;
    private int _alignment;
    private bool _special;
    private bool _wakesUpLast;
    private bool _wakesUpFirst;
    private Texture2D _cardTexture;
    public string uniqueID = string.Empty; //defaults to string.empty for new ID.
    public bool loadedSuccessfully; // Do not change this variable. This checks to see if the card worked. It's basic error detection.
    public bool isDirty = true; // Changes to description,value , isStaple, alignment, speical ,wakesUpLast, wakesUpFirst or cardTexture will result in the cardclass being dirty 
                                // Dirty Cards  will successfully sava when the save() function is called.

    public bool isDead;

    public string cardDescription
    {
        get {return _cardDescription;}
        set 
        {
            // Setting an equal value leaves isDirty as it is, so an unchanged card is not written
            // again.
            if (_cardDescription != value)
            {
                isDirty = true;
                _cardDescription = value;
            }
        }
    } 
    
    public int value
    {
        get { return _value; }
        set
        {
            if (_value != value)
            {
                isDirty = true;
                _value = value;
            }
        }
    }

    public bool isStaple
    {
        get { return _isStaple; }
        set
        {
            if (_isStaple != value)
            {
                isDirty = true;
                _isStaple = value;
            }
        }
    }

    public int alignment
    {
        get { return _alignment; }
        set
        {
            if (_alignment != value)
            {
                isDirty = true;
                _alignment = value;
            }
        }
    }

    public bool special
    {
        get { return _special; }
        set
        {
            if (_special != value)
            {
                isDirty = true;
                _special = value;
            }
        }
    }

    public bool wakesUpLast
    {
        get { return _wakesUpLast; }
        set
        {
            if (_wakesUpLast != value)
            {
                isDirty = true;
                _wakesUpLast = value;
            }
        }
    }

    public bool wakesUpFirst
    {
        get { return _wakesUpFirst; }
        set
        {
            if (_wakesUpFirst != value)
            {
                isDirty = true;
                _wakesUpFirst = value;
            }
        }
    }

    public Texture2D cardTexture
    {
        get { return _cardTexture; }
        set
        {
            // Compares texture references, not pixels, so assigning the same texture does not mark
            // the card dirty.
            if (_cardTexture != value)
            {
                isDirty = true;
                _cardTexture = value;
            }
        }
    }


    public void RenameAndUpdateSave (string ownerGame, string newName)
	{
		// Deletes the tags under the old name first, because after cardName changes they can no
		// longer be found.
		ES2Settings settings = new ES2Settings("game_" + ownerGame); //This variable stores the es2 settings
		settings.encrypt = true;
		settings.encryptionPassword = GameClass.eString;
		DeleteAllProps(ownerGame, settings);
		this.cardName = newName;
		// Forces the save, since DeleteAllProps alone is not what wrote the card under its new
		// name.
		this.isDirty = true;
		this.Save(ownerGame); //save under new name
	}

	/// <summary>
	///Deletes this card's instances from ES2
	/// This function does not delete the ES2 file
	/// </summary>
	/// <param name="ownerGame">Owner game's seed</param>
	public void DeleteAllProps(string ownerGame, ES2Settings settings = null)
	{
		if (settings == null)
		{
			settings = new ES2Settings(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame));//This variable stores the ES2 Settings
			settings.encrypt = true;
			settings.encryptionPassword = GameClass.eString;
		}
		// Each path carries the tag after "?tag=", so only that entry is removed and the rest of
		// the file stays.
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "description"), settings);
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "value"), settings);
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "alignment"), settings);
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "special"), settings);
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "texture"), settings);
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "isStaple"), settings);
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "wakesUpLast"), settings);
		DeleteProp(System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame + "?tag=" + "cardClass" + cardName + "wakesUpFirst"), settings);
		// Marked dirty so the next Save writes the card again after its entries were removed.
		isDirty = true;
	}

	private void DeleteProp(string prop, ES2Settings settings)
	{
		// Checking first means a property that was never saved, such as a missing texture, is
		// simply skipped.
		if (ES2.Exists(prop, settings))
		{
			ES2.Delete(prop, settings);
		}
	}

	/// <summary>
	/// Save the specified game, prefix, settings and writer.
	/// </summary>
	/// <param name="ownerGame">Owner game.</param>
	/// <param name="prefix">Prefix.</param>
	/// <param name="settings">Settings.</param>
	/// <param name="writer">Writer.</param>
	public void Save(string ownerGame, string prefix = "",ES2Settings settings = null, ES2Writer writer = null )
	{
		bool isDispose = false;
		if (string.IsNullOrEmpty(prefix)){
			prefix = System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame); //This variable stores the es2 settings
		}
		if (settings == null)
		{
			settings = new ES2Settings(prefix); //This variable stores the ES2 Settings
			settings.encrypt = true;
			settings.encryptionPassword = GameClass.eString;
		}
		
		if(writer == null)
		{
			// Only a writer created here is saved and disposed here; a writer passed in belongs to
			// the caller, who must save it.
			isDispose = true;
			writer = ES2Writer.Create(settings);
		}

		// A clean card writes nothing, so the first save of a new card depends on isDirty starting
		// true.
		if (isDirty) //If information is dirty save the information
		{
			//Save properties once saved should not change unless you change the class object
			writer.Write<string>(this.cardDescription, "cardClass" + this.cardName + "description");
			writer.Write<int>(this.value, "cardClass" + this.cardName + "value");
			writer.Write<int>(this.alignment, "cardClass" + this.cardName + "alignment");
			writer.Write<bool>(this.special, "cardClass" + this.cardName + "special");
			writer.Write<bool> (this.isStaple, "cardClass" + this.cardName + "isStaple");
			writer.Write<bool> (this.wakesUpLast, "cardClass" + this.cardName + "wakesUpLast");
			writer.Write<bool> (this.wakesUpFirst, "cardClass" + this.cardName + "wakesUpFirst");
			// With no texture, no texture tag is written and any texture already stored under this
			// name stays in the file.
			if (this.cardTexture != null)
			{
				writer.Write<Texture2D>(this.cardTexture, "cardClass" + this.cardName + "texture");	
			}
			// Cleared once the writes are queued, even when a caller's writer has not been saved
			// yet.
			isDirty = false;
		}
		
		if (isDispose)
		{
			writer.Save();
			writer.Dispose();
		}
	}

	/// <summary>
	/// Load the specified file
	/// </summary>
	/// <param name="settings">Settings instead of prefix.Prevents recreation of settings instance. Still needs a prefix</param>
	/// <param name="prefix">Prefix.</param>
	/// <param name="reader">Reader instead of settings. Forces ES2 to shortly lock the file. Still needs a prefix.</param>
	public void Load (string ownerGame, string prefix = "",ES2Settings settings = null,ES2Reader reader = null )
	{
		bool isDispose = false;
		if (string.IsNullOrEmpty(prefix)){
			prefix = System.IO.Path.Combine(Application.persistentDataPath, "game_" + ownerGame); //This variable stores the es2 settings
		}
		if (settings == null)
		{
			settings = new ES2Settings(prefix); //This variable stores the ES2 Settings
			settings.encrypt = true;
			settings.encryptionPassword = GameClass.eString;
		}

		if(reader == null)
		{
			isDispose = true;
			reader = ES2Reader.Create(settings);
		}
		
		// A tag that is missing leaves that property at its current value, so a card with no saved
		// data keeps its defaults.
		if (reader.TagExists("cardClass" + cardName + "description")) //This checks to see if the card exists before loading
		{
			this.cardDescription = reader.Read<string>("cardClass" + cardName + "description");
		}
		
		if (reader.TagExists("cardClass" + cardName + "value")) //This checks to see if the card exists before loading
		{
			this.value = reader.Read<int>("cardClass" + cardName + "value");		
		}
		
		if (reader.TagExists("cardClass" + cardName + "alignment")) //This checks to see if the card exists before loading
		{
			this.alignment = reader.Read<int>("cardClass" + cardName + "alignment");		
		}
		if (reader.TagExists("cardClass" + cardName + "special")) //This checks to see if the card should be a special card
		{
			this.special = reader.Read<bool>("cardClass" + cardName + "special");		
		}
		if (reader.TagExists("cardClass" + cardName + "isStaple")) //This checks to see if the staple value
		{
			this.isStaple = reader.Read<bool>("cardClass" + cardName + "isStaple");		
		}
		if (reader.TagExists("cardClass" + cardName + "wakesUpLast"))
		{
			this.wakesUpLast = reader.Read<bool>("cardClass" + cardName + "wakesUpLast");			
		}
		if (reader.TagExists("cardClass" + cardName + "wakesUpFirst"))
		{
			this.wakesUpFirst = reader.Read<bool>("cardClass" + cardName + "wakesUpFirst");			
		}
		if (reader.TagExists("cardClass" + cardName + "texture")) //This checks to see if the card exists before loading
		{
			this.cardTexture = reader.Read<Texture2D>("cardClass" + cardName + "texture");
		}

		if (isDispose)
		{
			// Only a reader created here is disposed; one passed in stays open for the caller.
			reader.Dispose();
		}
		// Set whenever the method reaches this point, even if no tag for this card was found.
		loadedSuccessfully = true;
		// Values just read match the file, so they are not written back on the next Save.
		isDirty = false;
	}

	/// <summary>
	/// The texture is copied by reference, so both cards share one Texture2D; the copy is dirty
	/// because its setters ran.
	/// </summary>
	public static CardClass GetCopy(CardClass copyThis)
	{
		return new CardClass()
		{
			alignment = copyThis.alignment,
			cardDescription = copyThis.cardDescription,
			cardName = copyThis.cardName,
			cardTexture = copyThis.cardTexture,
			isDead = copyThis.isDead,
			isStaple = copyThis.isStaple,
			loadedSuccessfully = copyThis.loadedSuccessfully,
			special = copyThis.special,
			uniqueID = copyThis.uniqueID,
			value = copyThis.value,
			wakesUpLast = copyThis.wakesUpLast,
			wakesUpFirst = copyThis.wakesUpFirst
		};
	}
}
