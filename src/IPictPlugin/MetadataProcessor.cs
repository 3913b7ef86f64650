/*
 * Tags one image. It asks ImageMetadataManager whether the file can be handled, reads its location
 * and capture time, and fetches keywords from IPictDBService for the user's registered email. Any
 * returned keywords are written back. A single instance is shared through Instance.
 */
using log4net;

namespace IPictPlugin
{
	public class MetadataProcessor
	{
		private static ILog logger = LogManager.GetLogger(typeof(IPictPluginImpl).Name);
		private static MetadataProcessor instance;
		public static MetadataProcessor Instance 
		{
			get
			{
				if (instance == null)
				{
					instance = new MetadataProcessor();
				}
				return instance;
			}
		}

		private MetadataProcessor()
		{

		}

		public void ProcessImage(ImageFileWrapper file)
		{
			logger.Info("start processing file :"+file.Filename);
			ImageMetadataManager imageManager = new ImageMetadataManager(file);
			logger.Info("detected image type : " + file.FileType);
			logger.Info("can be processed : "+imageManager.CanBeProcessed);

			if (imageManager.CanBeProcessed)
			{
				imageManager.Init();
				// Exceptions from the service, including WebServiceException, are not caught here
				// and reach the processing window's handler.
				string[] keywords = IPictDBService.Instance.GetKeywords(RegistryManager.Instance.GetUsersEmail(), imageManager.Latitude, imageManager.Longtitude, imageManager.DateTimeTaken);
				if (keywords != null && keywords.Length > 0)
				{
					imageManager.WriteKeywords(keywords);
				}
			}
			// Runs for unprocessable files too, so the manager is released on both paths that
			// return normally.
			imageManager.Dispose();
			logger.Info("end processing file :" + file.Filename);
		}
	}
}
