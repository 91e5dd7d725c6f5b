/*
 * Keeps one named game (its cards, description and optional texture) and stores it in an encrypted
 * ES2 file. Save and Load build their own settings and writer or reader when none are passed,
 * using "game_" plus gameName under the persistent data path, and pass them to every card. They
 * save or dispose only what they created, so a caller can share one writer or reader across
 * several games. The isDirty flag decides whether Save rewrites the game's own tags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

public class GameClass
{

	public string gameName; 
	public string uniqueID = string.Empty;
	public List<string> cardNames = new List<string>();

	private Texture2D _gameTexture;
	public Texture2D gameTexture
	{
		get
		{
			return _gameTexture;
		}
		set
		{
			// The dirty flag is set only on a real change, so assigning the same texture again
			// does not force a full rewrite.
			if(_gameTexture != value)
			{
				isDirty = true;
				_gameTexture = value;			
			}
		}
	}
	
	private string _gameDescription = string.Empty;
	public string gameDescription
	{
		get
		{
			return _gameDescription;
		}
		set
		{
			if(_gameDescription != value)
			{
				isDirty = true;
				_gameDescription = value;			
			}
		}	
	}
	public List<CardClass> cards = new List<CardClass>();
	public bool loadedSuccessfully = false;
	/// <summary>
	/// Starts true so the first Save of a new game writes every tag.
	/// </summary>
	public bool isDirty = true;



	public void RenameAndUpdateSave (string newName)
	{
		// Deletes under the old name before renaming, then saves under the filtered new name, so
		// "My Game!" ends up stored as "My Game".
		DeleteAll ();
		// Keeps only letters, digits, spaces and hyphens.
		Regex rgx = new Regex ("[^a-zA-Z0-9 -]");
		gameName = rgx.Replace (newName, string.Empty);
		isDirty = true;
		Save ();
	}
	
	public void DeleteAll (ES2Settings settings = null)
	{
		if (settings == null)
		{
			settings = new ES2Settings (Path.Combine (Application.persistentDataPath, "game_" + gameName));
			settings.encrypt = true;
			settings.encryptionPassword = eString;
		}
		if (ES2.Exists (Path.Combine (Application.persistentDataPath, "game_" + gameName), settings))
		{
			ES2.Delete (Path.Combine (Application.persistentDataPath, "game_" + gameName), settings);
		}

		isDirty = true;
	}
	public GameClass LoadFromFile (string file)
	{
		ES2Settings settings;
		settings = new ES2Settings (file);
		settings.encrypt = true;
		settings.encryptionPassword = eString;
		// A non-empty prefix makes Load treat the file as an external location and read gameName
		// from it.
		Load (file, settings);

	
		return this;

	}

	public void SaveToSpecificDirectory (string saveDirectory)
	{
		Regex rgx = new Regex ("[^a-zA-Z0-9 -]");

		// "Space: War" becomes "Space War.vlw".
		var fileName = rgx.Replace (gameName, string.Empty) + ".vlw";

		var filePath = Path.Combine (saveDirectory, fileName);
		var settings = new ES2Settings (filePath);
		settings.encrypt = true;
		settings.encryptionPassword = eString;
		isDirty = true;
		Save (filePath, settings);

	}
	
	public void Save (string gamePrefix = "", ES2Settings settings = null, ES2Writer writer = null)
	{
		
		// A caller-supplied prefix also writes gameName as a tag and passes that prefix on to each
		// card.
		bool overrideLocation = true;
		bool saveStraightAway = false;
		
		if (string.IsNullOrEmpty (gamePrefix) == true)
		{
			overrideLocation = false;
			gamePrefix = Path.Combine (Application.persistentDataPath, "game_" + gameName);
		}
		
		if (settings == null)
		{
			settings = new ES2Settings (gamePrefix);
			settings.encrypt = true;
			settings.encryptionPassword = eString;
		}
		
		if (writer == null)
		{
			// Only a writer created here is committed and disposed at the end. A writer passed in
			// is left for the caller to save.
			saveStraightAway = true;
			writer = ES2Writer.Create (settings);
		}
		if (isDirty == true)
		{
			// cardNames is rebuilt from cards in order, so it always matches the current card list
			// when written.
			cardNames.Clear ();
			foreach (CardClass card in cards)
			{
				card.isDirty = true;
				if (overrideLocation == true)
				{
					card.Save (gameName, gamePrefix, settings, writer);
				} else
				{
					card.Save (gameName, string.Empty, settings, writer);
				}
				cardNames.Add (card.cardName);
				
			}
			if(overrideLocation == true)
			{
				writer.Write<string>(gameName, "gameName");
			}
			writer.Write<string> (cardNames, "cardNames");
			writer.Write<string>(gameDescription, "gameDescription");
			// The texture tag is written only when a texture is set, and Load checks for the tag
			// before reading it.
			if(gameTexture != null)
			{
				writer.Write<Texture2D>(gameTexture, "gameTexture");
			}
			

			isDirty = false;
		} else
		{
			// A clean game writes none of its own tags but still calls Save on each card.
			foreach (CardClass card in cards)
			{
				
				card.Save (gameName, string.Empty, settings, writer);
			}
		}
		
		if (saveStraightAway == true)
		{
			
			writer.Save ();
			writer.Dispose ();
		}
	}
	
	public void Load (string gamePrefix = "", ES2Settings settings = null, ES2Reader reader = null)
	{
		bool overrideLocation = true;
		bool loadStraightAway = false;
		if (string.IsNullOrEmpty (gamePrefix) == true)
		{
			overrideLocation = false;
			gamePrefix = Path.Combine (Application.persistentDataPath, "game_" + gameName);
		}

		if (settings == null)
		{
			settings = new ES2Settings (gamePrefix);
			settings.encrypt = true;
			settings.encryptionPassword = eString;
		}
		
		if (reader == null)
		{
			loadStraightAway = true;
			reader = ES2Reader.Create (settings);
		}
		
		// With no cardNames tag the method returns early and leaves loadedSuccessfully and isDirty
		// unchanged.
		if (reader.TagExists ("cardNames") == false)
		{
			if (loadStraightAway == true)
			{
				reader.Dispose ();
			}
			return;
		}
		

		
		bool error = false;
		try
		{

			cardNames = reader.ReadList<string> ("cardNames");
			

			
			foreach (string cardName in cardNames)
			{
				CardClass card = new CardClass (); 
				card.cardName = cardName;
				if (overrideLocation == true)
				{
					
					card.Load (gameName, gamePrefix, settings, reader);
				} else
				{
					
					card.Load (gameName, string.Empty, settings, reader);
				}
				
				// Cards that fail to load are dropped, so cards can end up shorter than cardNames.
				if (card.loadedSuccessfully == true)
				{
					cards.Add (card);
					
				}
			}

			
			gameDescription = reader.Read<string>("gameDescription");
			
			if(overrideLocation == true && reader.TagExists("gameName") == true)
			{
				gameName = reader.Read<string>("gameName");
			}
			if(reader.TagExists("gameTexture") == true)
			{
				gameTexture = reader.Read<Texture2D>("gameTexture");
			}
			


		} catch (UnityException)
		{
			// Only a UnityException is caught here. Any other exception propagates after the
			// finally block runs.
			error = true;	
		} finally
		{
			if (loadStraightAway == true)
			{
				reader.Dispose ();
			}
		}
		
		loadedSuccessfully = !error;
		// Clears the dirty flag that the property setters raised while reading.
		isDirty = false;



		
	}
	
	/// <summary>
	/// Every ES2Settings built in this class uses this password, so files can only be read back
	/// with the same value.
	/// </summary>
	public static string eString
	{
		get
		{
			return "ENCRYPTION_PASSWORD_PLACEHOLDER";
		}
	}

}

/// <summary>
/// A MonoBehaviour that only carries a uniqueID string and has no logic of its own.
/// </summary>
public class GameClassUnityHolder : MonoBehaviour
{
	public string uniqueID { get; set; }
}
