using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent ( typeof(TFilePath) )]
public class TLoadTextures : MonoBehaviour {
	// Texture
	private Texture			m_texture ;
	private MovieTexture	m_movieTexture ;
	private TFilePath		m_fileScript ;

	private string			m_filepath ;
	private TFILE_TYPE		m_filetype ;

	/// <summary>
	/// 0 means no error and 1 means the last load failed; each load resets it to 0 first.
	/// </summary>
	private int				textureloaderror;
	private int				movietextureloaderror;





	// Use this for initialization
	void Awake () {
		m_fileScript = gameObject.AddComponent<TFilePath>();
		m_filetype = TFILE_TYPE.ANOTHER ;
		textureloaderror = 0 ;
		movietextureloaderror = 0 ;
	}

    public void
    SetPath(string filepath,TFILE_TYPE filetype)
    {
        // FILENAME_PATH overwrites both arguments, so the stored type is the detected one, not the
        // caller's.
        m_fileScript.FILENAME_PATH(ref filepath, ref filetype);
        m_filepath = filepath;
		m_filetype = filetype ;

		// initialize
        m_texture = null;
        // The getters return null until a load for the new path finishes.
        m_movieTexture = null;
    }

	public IEnumerator
    LoadMovieTexture()
    {
        yield return StartCoroutine( LoadMovieTexture_core() );
    }

	public MovieTexture
    GetMovieTexture()
    {
        return m_movieTexture;
    }

	// For exception handle
	public int
	CheckMovietextureloaderror()
	{
		return movietextureloaderror;
	}




	private IEnumerator
	LoadMovieTexture_core ()
	{
		movietextureloaderror = 0;

		m_movieTexture = null;
		if ( m_fileScript.MOVIEFILEPATH_VALID( m_filepath ) != false )
		{
			switch ( m_filetype )
			{
				case TFILE_TYPE.RESOURCE:
					StartCoroutine( LoadMovieFromResource( m_filepath ) );
				break;
				case TFILE_TYPE.LOCALFILE:
					StartCoroutine( LoadMovieTextureFromURL( m_filepath ) );
				break;
				case TFILE_TYPE.URL:
					StartCoroutine( LoadMovieTextureFromURL( m_filepath ) );
				break;
				default:
					movietextureloaderror = 1;
				break;
			}
		}
		else
		{
			movietextureloaderror = 1;
		}
		// Waits until a movie is set or the load has failed.
		while( m_movieTexture == null && movietextureloaderror == 0 )
		{
			// The loader runs on its own, so this loop is what keeps LoadMovieTexture from
			// finishing before the movie is set or the flag is 1.
			yield return 0;
		}
	}

	private IEnumerator
	LoadMovieFromResource( string filepath )
	{
		m_movieTexture =  Resources.Load( filepath , typeof (MovieTexture) ) as MovieTexture;

		if ( m_movieTexture == null )
		{
			movietextureloaderror = 1;
			TError.Log(gameObject,"ERROR: faild loading movie from Resource!");
		}

		// Resources.Load returns at once, so the result is already set before this wait.
		yield return new WaitForEndOfFrame();
	}


	private IEnumerator
	LoadMovieTextureFromURL(string url)
	{
		WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return 0;
        }
        yield return www;

        if (www.error == null)
        {
            m_movieTexture = www.GetMovieTexture();
			if ( m_movieTexture == null )
			{
				movietextureloaderror = 1;
				TError.Log(gameObject,"ERROR: faild to load movietexture");
			}
        }
        else
        {
			movietextureloaderror = 1;
			TError.Log(gameObject,www.error);
        }
	}



	public IEnumerator
	LoadTexture()
	{
		yield return StartCoroutine( LoadTexture_core() );
	}

	public Texture
	GetTexture()
	{
		return m_texture ;
	}

	// For exception handle
	public int
	CheckTextureloaderror()
	{
		return textureloaderror;
	}




	private IEnumerator
	LoadTexture_core ()
	{
		textureloaderror = 0;

		m_texture = null;
		if ( m_fileScript.IMAGEFILEPATH_VALID( m_filepath ) != false )
		{
			switch ( m_filetype )
			{
				case TFILE_TYPE.RESOURCE:
					StartCoroutine( LoadImageFromResource( m_filepath ) );
				break;
				case TFILE_TYPE.LOCALFILE:
					StartCoroutine( LoadImageTextureFromURL( m_filepath ) );
				break;
				case TFILE_TYPE.URL:
					StartCoroutine( LoadImageTextureFromURL( m_filepath ) );
				break;
				default:
					textureloaderror = 1;
				break;
			}
		}
		else
		{
			textureloaderror = 1;
		}
		// Waits until a texture is set or the load has failed.
		while( m_texture == null && textureloaderror == 0 )
		{
			yield return 0;
		}
	}

	private IEnumerator
	LoadImageFromResource( string filepath )
	{
		m_texture =  Resources.Load( filepath, typeof (Texture) ) as Texture;
		if(m_texture == null)
		{
			TError.Log(gameObject,"ERROR: faild loading texture from Resource!");
			textureloaderror = 1;
		}

		yield return new WaitForEndOfFrame();
	}


	private IEnumerator
	LoadImageTextureFromURL(string url)
	{
		WWW www = new WWW(url);
		while (!www.isDone) { yield return new WaitForSeconds ( 0.1f ); }
			
		yield return www;

		if ( String.IsNullOrEmpty ( www.error ) == true )
		{
				/*  Loaded textures are compressed. (Will be uncompressed
				 *  if you're on a system that doesn't support the requested format) */
				Texture2D originalTexture = www.texture ;

				/* Create new Texture2D and pass in original images width and height
				 * then set pixels to original image using GetPixels() */
				Texture2D texAttempTwo = new Texture2D( originalTexture.width , originalTexture.height ) ;
                // Copies the downloaded pixels into a new Texture2D with default settings;
                // Apply(true) uploads them and rebuilds mipmaps, and the downloaded texture is
                // destroyed so only the copy remains.
                texAttempTwo.SetPixels(originalTexture.GetPixels() );

                texAttempTwo.Apply(true);
				Destroy(originalTexture);

				/* Assign to new texture and return */
				m_texture = texAttempTwo ;

		}
		else
		{
			// On failure the message goes to TError, and the flag ends the polling loop in
			// LoadTexture_core.
			TError.Log(gameObject,www.error);
			textureloaderror = 1;
		}
	} // LoadImageTextureFromURL
}
