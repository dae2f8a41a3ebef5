using System;
using System.Collections.Generic;

namespace PrireLor
{
	/// <summary>
	/// defines XPATH access for the dictionary XML file
	/// </summary>
	public class XPATH
	{
        /// <summary>
        /// XPath for query options
        /// </summary>
        public const string QUERYOPTIONS = "user/queryoptions";

        /// <summary>
        /// XPath for query type
        /// </summary>
		public const string QUERYTYPE = "user/querytype";

        /// <summary>
        /// XPath for query direction
        /// </summary>
        public const string QUERYDIRECTION = "user/querydir";

        /// <summary>
        /// XPath for gradesynonyms
        /// </summary>
		public const string GRADESYNONYMS = "user/gradesynonyms";

        /// <summary>
        /// XPath for gradetyping
        /// </summary>
		public const string GRADETYPING = "user/gradetyping";

        /// <summary>
        /// XPath for question caption
        /// </summary>
		public const string QUESTIONCAPTION = "general/questioncaption";

        /// <summary>
        /// XPath into answer caption
        /// </summary>
		public const string ANSWERCAPTION = "general/answercaption";
	}

	/// <summary>
	/// defines message texts and captions
	/// </summary>
	public class MSG
	{
        /// <summary>
        /// Timestamp warning
        /// , Warnung
        /// </summary>
        public const string TIMESTAMPS_TEXT = "The timestamps in the dictionary are more recent than your system time.\nFor proper operation please check your system time. MemoryLifter will\ncontinue working with relative timestamps until the problem is solved.";

        /// <summary>
        /// Gets the Timestamps warning.
        /// </summary>
		public const string TIMESTAMPS_CAPTION = "Warning";

        /// <summary>
        /// Got int overflow
        /// </summary>
		public const string INT_OVERFLOW_TEXT = "Maximum number of items reached.";

        /// <summary>
        /// Int overflow
        /// , Fehler
        /// </summary>
        public const string INT_OVERFLOW_CAPTION = "Error";

        /// <summary>
        /// Got Multiple choice not possible
        /// </summary>
		public const string MULTIPLE_CHOICE_TEXT = "Multiple choice not possible with less than 3 cards in chapter.\nPlease add some cards or change setting in \"Learning options\".\nQuery will continue in standard mode.";

        /// <summary>
        /// Multiple choice not possible
        /// </summary>
		public const string MULTIPLE_CHOICE_CAPTION = "Multiple choice not possible";

		/// <summary>
        /// Got Edit field
        /// </summary>
		public const string EDIT_FIELD_FLY_TEXT = "This is a special edit field that only allows typing\ncorrect characters. You can NOT delete, backspace, cut,\npaste or change lines in this field.\nIf you prefer a standard edit control, go to Tools - \nOptions, and uncheck \"Correct on the fly\".";

        /// <summary>
        /// Error
        /// </summary>
		public const string EDIT_FIELD_FLY_CAPTION = "Error";

        /// <summary>
        /// Got Typing mistakes
        /// </summary>
		public const string MISTAKE_TEXT = "You had a few typing mistakes in there. Still accept the word as correct?";
		
        /// <summary>
        /// Grade Typing
        /// </summary>
        public const string MISTAKE_CAPTION = "Grade Typing";

		/// <summary>
        /// Got Synonym not correct
        /// </summary>
		public const string ALMOST_TEXT = "There were a few typing mistakes in the word(s) you knew. Still accept as correct?";
		
        /// <summary>
        /// Got Synonym not correct
        /// , Grade Typing
        /// </summary>
		public const string ALMOST_CAPTION = "Grade Typing";

        /// <summary>
        /// Got Forced demote
        /// </summary>
		public const string DEMOTE_CONF_TEXT = "Demote card?\n[Yes] - demote, [No] - promote ";
		
        /// <summary>
        /// Confirm demote
        /// </summary>
		public const string DEMOTE_CONF_CAPTION = "Confirm demote";

        /// <summary>
        /// Grade Synonyms
        /// </summary>
		public const string SYNONYM_GRADING_TEXT = "You didn't know all the synonyms. Promote card?";

        /// <summary>
        /// Grade Synonyms
        /// </summary>
		public const string SYNONYM_GRADING_CAPTION = "Grade Synonyms";

        /// <summary>
        /// Got Save question
        /// </summary>
		public const string SAVE_REQUEST_TEXT = "Do you want to save the dictionary?";
		
        /// <summary>
        /// Save
        /// </summary>
        public const string SAVE_REQUEST_CAPTION = "Save";

        /// <summary>
        /// Got Pool is empty
        /// </summary>
		public const string POOL_EMPTY_TEXT = "Pool of cards is empty and this is your highest score!\nAdd new cards by either selecting \"Specify chapters to learn\" from the Learn menu or adding new cards to the existing chapter.";
		
        /// <summary>
        /// Pool is empty
        /// </summary>
		public const string POOL_EMPTY_CAPTION = "Pool is empty";

        /// <summary>
        /// Got No more words
        /// </summary>
		public const string NO_WORDS_TEXT = "No words to ask left! Use \"Specify chapters to learn\" in the Learn menu.";
		
        /// <summary>
        /// No more words
        /// </summary>
		public const string NO_WORDS_CAPTION = "No more words";

        /// <summary>
        /// Got No cards
        /// </summary>
		public const string NO_CARDS_TEXT = "There are no cards in the dictionary. Please add some cards.";
		
        /// <summary>
        /// No Cards
        /// </summary>
		public const string NO_CARDS_CAPTION = "No Cards";

        /// <summary>
        /// Got Synonym prompt
        /// </summary>
		public const string SYNONYM_PROMPT_FLY_TEXT = "This question translates into multiple answers. This is\nindicated by the note next to the answer window caption.\n\nThe program will automatically switch lines after having\nentered a correct synonym.\n\nShow this information again?";
		
        /// <summary>
        /// Synonyms
        /// </summary>
		public const string SYNONYM_PROMPT_FLY_CAPTION = "Synonyms";

		/// <summary>
        /// Got Synonym prompt
        /// </summary>
		public const string SYNONYM_PROMPT_TEXT = "This question translates into multiple answers. This is\nindicated by the note next to the answer window caption.\n\nPress Ctrl-ENTER to advance to the next synonym. Correction\nwill take place as soon as ENTER is pressed.\n\nShow this information again?";
		
        /// <summary>
        /// Synonyms
        /// </summary>
		public const string SYNONYM_PROMPT_CAPTION = "Synonyms";

        /// <summary>
        /// Got missing file
        /// </summary>
		public const string SOUND_ERROR_TEXT = "Unable to play sound.  Missing file ";
		
        /// <summary>
        /// Missing File
        /// </summary>
		public const string SOUND_ERROR_CAPTION = "Missing File";
		
        /// <summary>
        /// Got errors setting up new dic
        /// </summary>
		public const string NEW_DICT_TEXT = "Error setting up dictionary!";
		
        /// <summary>
        /// Error
        /// </summary>
        public const string NEW_DICT_CAPTION = "Error";

        /// <summary>
        /// No dic found
        /// </summary>
		public const string DIR_NOT_FOUND_TEXT = "The dictionary does not exist or the path is invalid.";
		
        /// <summary>
        /// Dictionary not found
        /// </summary>
		public const string DIR_NOT_FOUND_CAPTION = "Dictionary not found";

        /// <summary>
        /// Are you sure you want to restart the query and clear
        /// </summary>
		public const string RESTART_WARNING_TEXT = "This will reset your existing query by wiping all boxes!\nAre you sure that you want to do this?";
		
        /// <summary>
        /// Are you sure you want to restart the query and clear
        /// </summary>
		public const string RESTART_WARNING_CAPTION = "Clear all boxes";

        /// <summary>
        /// Backup has been created
        /// </summary>
		public const string RESTART_BACKUP_TEXT1 = "A backup of the current dictionary has been created: \"Backup of ";
		
        /// <summary>
        /// RestartBackup
        /// </summary>
		public const string RESTART_BACKUP_TEXT2 = "\". Use this in case you want to return to your old information.";
		
        /// <summary>
        /// Backup has been created
        /// </summary>
		public const string RESTART_BACKUP_CAPTION = "Backup has been created";

        /// <summary>
        /// User is already registered
        /// </summary>
		public const string REG_DONE_TEXT = "Already registered. Do you want to register as a different user?";
		
        /// <summary>
        /// Free Registration
        /// </summary>
		public const string REG_DONE_CAPTION = "Free Registration";

        /// <summary>
        /// Unable to open registry
        /// </summary>
		public const string REGISTRY_ERROR_TEXT = "Unable to open Windows Registry.\n\nPlease feel free to contact DraveVio Support at\nhttp://www.vendor.example";
		
        /// <summary>
        /// Unable to write in registry
        /// </summary>
		public const string REGISTRY_ERROR_2_TEXT = "Unable to write in Windows Registry.\n\nPlease feel free to contact DraveVio Support at\nhttp://www.vendor.example";
		
        /// <summary>
        /// Error
        /// </summary>
		public const string REGISTRY_ERROR_CAPTION = "Error";

        /// <summary>
        /// Got .dip is not supported
        /// </summary>
		public const string DIP_NOT_SUPPORTED_TEXT = "Packed Dictionaries with extension .dip are not supported by this version of MemoryLifter.\nPlease use .dzp or .zip files or contact ML Support (support@vendor.example) for help.";
		
        /// <summary>
        /// Error opening Dictionary
        /// </summary>
		public const string DIP_NOT_SUPPORTED_CAPTION = "Error opening dictionary";

        /// <summary>
        /// Specify Folder
        /// </summary>
		public const string PERSONAL_FOLDER_TEXT = "Please specify a personal folder for dictionaries.";
		
        /// <summary>
        /// Specify Folder
        /// </summary>
		public const string PERSONAL_FOLDER_2_TEXT = "The folder for dictionaries is not specified, so the folder of this/last opened dictionary will be used.";
		
        /// <summary>
        /// Specify Folder
        /// </summary>
        public const string PERSONAL_FOLDER_CAPTION = "Specify Folder";

        /// <summary>
        /// Dic seems damaged
        /// </summary>
		public const string DIC_DAMAGED_TEXT = "Some parts of your dictionary may be damaged,\nif there are error messages directly after this one.\nPlease feel free to contact DraveVio Support at\nhttp://www.vendor.example";
		
        /// <summary>
        /// Is your Dictionary damaged?
        /// </summary>
		public const string DIC_DAMAGED_CAPTION = "Dictionary inconsistency found";

        /// <summary>
        /// Got Copy media first
        /// </summary>
		public const string COPY_MEDIA_TEXT = "Your media file will be copied to the media folder of your dictionary.\nIf any changes to the media are needed, please remember to change it there as well.\n\nShow this information again?";
		
        /// <summary>
        /// Copy media files to media folder
        /// </summary>
		public const string COPY_MEDIA_CAPTION = "Copy media files to media folder";

        /// <summary>
        /// Error compiling stylesheet
        /// </summary>
		public const string XSL_ERROR_CAPTION = "Stylesheet Error";

        /// <summary>
        /// Error compiling stylesheet, Stylesheet Error
        /// </summary>
		public const string XSL_ERROR_TEXT1 = "An error occured when compiling ";

        /// <summary>
        /// Error compiling stylesheet, Stylesheet Error
        /// </summary>
		public const string XSL_ERROR_TEXT2 = ".\nYour stylesheet or linked parts may contain errors. If you are unsure what to do, restore the original file in Tools -> Style Editor.";

        /// <summary>
        /// Got Good job! 
        /// Sorry!
        /// Almost!
        /// </summary>
        public static string[] HINT_TEXT = { "Awesome! Card has been promoted to next box!", "Sorry, card was demoted to box 1", "Almost!" };
	}

	/// <summary>
	/// defines enabling variables
	/// </summary>
	public class ENABLE
	{
        /// <summary>
        /// enabled?
        /// </summary>
		public const bool SOUND_PLAY_INTERNAL = true;

        /// <summary>
        /// enabled?
        /// </summary>
		public const bool MSG_TIMESTAMPS = false;

        /// <summary>
        /// enabled?
        /// </summary>
		public const bool MSG_INT_OVERFLOW = true;

        /// <summary>
        /// enabled?
        /// </summary>
		public const bool MSG_EDIT_FIELD = false;

        /// <summary>
        /// enabled?
        /// </summary>
		public const bool MSG_XML_ACCESS = false;

        /// <summary>
        /// enabled?
        /// </summary>
        public const bool MSG_DIC_DAMAGED = true;
	}

	/// <summary>
	/// defines INTERNAL file paths
	/// </summary>
	public class FILE
	{
        /// <summary>
        /// Initial Question Stylesheet
        /// </summary>
		public const string INITIAL_QUESTION_STYLESHEET = "";
		
        /// <summary>
        /// Initial Answer Stylesheet
        /// </summary>
		public const string INITIAL_ANSWER_STYLESHEET = "";

        /// <summary>
        /// print stylesheet with media
        /// </summary>
		public const string PRINT_STYLESHEET_ALL = "stylesheets\\MLPrintAll.xsl";
		
        /// <summary>
        /// print stylesheet without media
        /// </summary>
		public const string PRINT_STYLESHEET_WITHOUT_MEDIA = "stylesheets\\MLPrintWithoutMedia.xsl";

        /// <summary>
        /// help file
        /// </summary>
		public const string HELP = "memorylifter.chm";
		
        /// <summary>
        /// play video image
        /// </summary>
		public const string PLAY_VIDEO = "play_video.gif";
		
        /// <summary>
        /// answer partial
        /// </summary>
		public const string ANSWER_PARTIAL = "_answer.htm";
		
        /// <summary>
        /// question partial
        /// </summary>
		public const string QUESTION_PARTIAL = "_question.htm";

        /// <summary>
        /// _printout.html
        /// </summary>
		public const string PRINT_PARTIAL = "_printout.html";

        /// <summary>
        /// PrireLor.log
        /// </summary>
		public const string WARNING_LOGFILE = "PrireLor.log";
		
        /// <summary>
        /// sounds
        /// </summary>
        public const string HIGHSCORE_SOUND = "HighScore.wav";
       
        /// <summary>
        /// sounds
        /// </summary>
        public const string STARTUP_SOUND = "start.mp3";
		
        /// <summary>
        /// sounds
        /// </summary>
		public const string QUIT_SOUND = "stop.mp3";

        /// <summary>
        /// supported formats
        /// </summary>
        public const string SUPPORTED_IMAGE_FORMATS = "*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.ico;*.emf;*.wmf";
       
        /// <summary>
        /// SUPPORTED_AUDIO_FORMATS
        /// </summary>
        public const string SUPPORTED_AUDIO_FORMATS = "*.wav;*.mp3;*.mid";
        
        /// <summary>
        /// SUPPORTED_VIDEO_FORMATS
        /// </summary>
        public const string SUPPORTED_VIDEO_FORMATS = "*.avi;*.wmv";
       
        /// <summary>
        /// SUPPORTED_COMMENT_FORMATS
        /// </summary>
        public const string SUPPORTED_COMMENT_FORMATS = "*.wav";
      
        /// <summary>
        /// SUPPORTED_PACK_FORMATS
        /// </summary>
        public const string SUPPORTED_PACK_FORMATS = "*.dzp";
        
        /// <summary>
        /// SUPPORTED_RECORD_FORMATS
        /// </summary>
        public const string SUPPORTED_RECORD_FORMATS = "*.wav";
	}


	/// <summary>
	/// defines version and other constants that require maintenance when creating a new build
	/// </summary>
	public class PRIRELOR
	{
        /// <summary>
        /// module version
        /// </summary>
		public const string VERSION = "2.0";

        /// <summary>
        /// Version of the assembly containing the volatile information
        /// </summary>
        public const string ASSEMBLY_VERSION = "2.0.0.0";

        /// <summary>
        /// Dictionary file extension
        /// </summary>
        public const string FILE_EXTENSION = "odx";

        /// <summary>
        /// Name of the Registry Directory
        /// </summary>
        public const string REGISTRY_DIRECTORY = "PrireLor20";

        /// <summary>
        /// Product Name
        /// </summary>
        public const string NAME = "MemoryLifter";

        /// <summary>
        /// release year
        /// </summary>
        public const string RELEASE_YEAR = "2006";

        /// <summary>
        /// WebDirect page
        /// </summary>
        public const string NEWS_PAGE = "http://www.vendor.example/WebDirect/wd-MLNews.html";

        /// <summary>
        /// WebDirect RSS feed for news
        /// </summary>
        public const string RSS_FEED = "http://www.vendor.example/WebDirect/rss-MLNews.xml";

        /// <summary>
        /// Company
        /// </summary>
        public const string COMPANY = "DraveVio";

		/// <summary>
		/// Default Style
		/// </summary>
		public const string DEFAULT_STYLE = "Default";
	}

    /// <summary>
    /// default settings for sound recorder
    /// </summary>
    public class AUDIO
    {
        /// <summary>
        /// bits per sample
        /// </summary>
        public const string BITSPERSAMPLE = "16";

        /// <summary>
        /// channels
        /// </summary>
        public const string CHANNELS = "2";
        
        /// <summary>
        /// samples per second
        /// </summary>
        public const string SAMPLESPERSEC = "44100";
        
        /// <summary>
        /// format
        /// </summary>
        public const string FORMAT = "pcm";
        
        /// <summary>
        /// time format
        /// </summary>
        public const string TIMEFORMAT = "ms";
        
        /// <summary>
        /// bytes per second
        /// </summary>
        public const string BYTESPERSEC = "176400";
        
        /// <summary>
        /// alignment
        /// </summary>
        public const string ALIGNMENT = "4";
    }
}
