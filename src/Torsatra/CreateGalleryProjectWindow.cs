/*
 * Drives a dialog that creates a gallery project from an image file and a name. The user picks an
 * image in a StandaloneFileBrowser panel, which stores its path in filePath. The create button
 * then checks the path, the file and the trimmed name, loads and downscales the texture, and
 * raises OnCreateEvent with a new GalleryFile. Each failed check shows a message in errorMessage
 * and keeps the window open. Disabling hides the panel and error, removes the create listeners and
 * sets WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS to false, so listeners must be added again
 * after each enable.
 */
using System.IO;
using SFB;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra
{
    public class CreateGalleryProjectWindow : MonoBehaviour
    {
        private const string NO_CHOSEN_FILE_TEXT = "No file Chosen";
        private const string DEFAULT_FILE_NAME = "UNNAMED";
        private const int MIN_TEXTURE_SIZE = 128;
        private const int ERROR_TEXTURE_SIZE = 8;
        
        [SerializeField] private GameObject createNewProjectWindow;
        [SerializeField] private InputField newProjectNameInputField;
        [SerializeField] private Text newProjectTexturePathText;
        [SerializeField] private Text errorMessage;
        
        private GalleryFile galleryFile;
        private string filePath;
        
        public CreateProjectEvent OnCreateEvent = new CreateProjectEvent();

        private const int MAX_ELEMENT_NAME = 21;
        private const int START_INDEX = 0;
        private const int CORRECTED_LENGTH = 9;

        /// <summary>
        /// Resets the name field and path label each time the window opens; filePath is cleared
        /// only by OnCloseCreateNewProjectWindow.
        /// </summary>
        public void OnEnable()
        {
            newProjectNameInputField.text = string.Empty;
            newProjectTexturePathText.text = NO_CHOSEN_FILE_TEXT;
            createNewProjectWindow.SetActive(true);
            galleryFile = null;
        }

        public void OnDisable()
        {
            createNewProjectWindow.SetActive(false);
            errorMessage.gameObject.SetActive(false);
            OnCreateEvent.RemoveAllListeners();
            WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
        }

        public void SetProjectInfo(string projectName, Texture2D projectTexture)
        {
            galleryFile = new GalleryFile
            {
                projectName = projectName,
                projectTexture = projectTexture
            };
        }

        public void OnChoodeFileButtonClick()
        {
            var extensions = new[] {
                new ExtensionFilter("Image Files (.png, .jpg, .jpeg)", "png", "jpg", "jpeg"),
            };

            // This panel allows a single selection and filters to png, jpg and jpeg. If it returns
            // null, no entries or an empty first path, the earlier selection is kept.
            var paths = StandaloneFileBrowser.OpenFilePanel("Open Image", string.Empty, extensions, false);
            if (paths == null || paths.Length <= 0 || string.IsNullOrEmpty(paths[0]))
            {
                return;
            }

            filePath = paths[0].Replace("file://", string.Empty);
            PlayerPrefs.SetString("LastOpenedImagePath", Path.GetDirectoryName(filePath));
            newProjectTexturePathText.text = UpdateDisplayName(Path.GetFileName(filePath));
            // Hides the error message unless stripping the prefix left an empty path.
            errorMessage.gameObject.SetActive(string.IsNullOrEmpty(filePath));
        }

        public void OnCreateNewProjectButtonClick()
        {
            // Each check below sets its own message text before making errorMessage visible.
            if (string.IsNullOrEmpty(filePath) || filePath.Equals(NO_CHOSEN_FILE_TEXT))
            {
                errorMessage.text = "Image is not selected";
                errorMessage.gameObject.SetActive(true);
                return;
            }

            if (!File.Exists(filePath))
            {
                errorMessage.text = "Image is not selected";
                errorMessage.gameObject.SetActive(true);
                return;
            }

            // The trimmed name is written back to the field, so a name of only spaces counts as
            // empty.
            newProjectNameInputField.text = newProjectNameInputField.text.Trim();
            if (string.IsNullOrEmpty(newProjectNameInputField.text))
            {
                errorMessage.text = "The animation name can't be empty";
                errorMessage.gameObject.SetActive(true);
                return;
            }
            
            // On failure the loader has already set errorMessage.text, so only visibility is
            // changed here.
            var texture = LoadTexture2DFromDisk(filePath);
            if (texture == null)
            {
                errorMessage.gameObject.SetActive(true);
                return;
            }

            // This local shadows the galleryFile field, which stays as SetProjectInfo or OnEnable
            // left it.
            var galleryFile = new GalleryFile
            {
                projectName = newProjectNameInputField.text,
                projectTexture = texture,
                texturePath = filePath,
            };
            OnCreateEvent.Invoke(galleryFile);
            
            // Closing deactivates the object, which runs OnDisable and removes the listeners that
            // were just invoked.
            OnCloseCreateNewProjectWindow();
        }

        public void OnCloseCreateNewProjectWindow()
        {
            // With filePath cleared, the next create attempt fails until a new image is chosen.
            filePath = string.Empty;
            gameObject.SetActive(false);
        }

        private Texture2D LoadTexture2DFromDisk(string path)
        {
            var rawData = File.ReadAllBytes(path);
            // The 2x2 size is only a placeholder, because LoadImage resizes the texture to the
            // decoded image.
            var texture = new Texture2D(2, 2);
            var isTextureLoadingSuccess = texture.LoadImage(rawData);
            if (!isTextureLoadingSuccess)
            {
                Destroy(texture);
                texture = null;
                errorMessage.text = "Image can't be loaded";
            }
            else
            {
                var width = texture.width;
                var height = texture.height;

                // An 8x8 result is rejected as a wrong file type, and so is anything under 128 px
                // on either side; rejected textures are destroyed before null is returned.
                if (texture == null)
                {
                    errorMessage.text = "Image can't be loaded";
                }
                else if (width == ERROR_TEXTURE_SIZE && height == ERROR_TEXTURE_SIZE)
                {
                    errorMessage.text = "Incorrect file type";
                    Destroy(texture);
                    return null;
                }
                else if (width < MIN_TEXTURE_SIZE || height < MIN_TEXTURE_SIZE)
                {
                    errorMessage.text = "Your image should be at least 128x128 px";
                    Destroy(texture);
                    return null;
                }

                float aspect = (width * 1.0f) / height;
                // An image exactly 170 wide keeps its size, whatever its height.
                if (width == 170)
                {
                    return texture;
                }
                // Otherwise the wider side becomes 170 and the other side keeps the aspect:
                // 340x200 becomes 170x100 and 200x400 becomes 85x170. A square 128x128 image goes
                // to the else branch and is scaled up to 170x170.
                if (width > height)
                {
                    TextureScaler.scale(texture, 170, Mathf.RoundToInt(170 / aspect), FilterMode.Trilinear);
                }
                else
                {
                    TextureScaler.scale(texture, Mathf.RoundToInt(170 * aspect), 170, FilterMode.Trilinear);
                }
            }

            return texture;
        }

        /// <summary>
        /// Shortens names over 21 characters to the first 9, an ellipsis and the last 9, for 21
        /// characters in total; a 30-character name loses its middle 12.
        /// </summary>
        private string UpdateDisplayName(string name)
        {
            var newName = name;
            if (name.Length > MAX_ELEMENT_NAME)
            {
                newName = name.Substring(START_INDEX, CORRECTED_LENGTH) + "..." +
                          name.Substring(name.Length - CORRECTED_LENGTH);
            }

            return newName;
        }
    }
}
