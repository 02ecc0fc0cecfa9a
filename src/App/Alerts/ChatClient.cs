/*
 * Sends a chat request as JSON to a fixed endpoint and returns the text of the first reply.
 * ChatClient serializes a ChatRequest, posts it with one shared HttpClient, checks the HTTP
 * status, then reads the body into ChatResponse and walks Choices[0].Message.Content. The other
 * classes are plain data holders whose JsonPropertyName attributes give the JSON key names. Every
 * failure inside CompleteAsync reaches the caller as one wrapping Exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using App.Text;

namespace App.Alerts
{
    internal class ChatClient : IDisposable {
        /// <summary>
        /// Any exception in the try block is caught below and rethrown with a prefix, including the
        /// ones this method throws itself. For example, a 500 reply raises the status exception,
        /// which then becomes the InnerException of the outer one.
        /// </summary>
        internal async Task<string> CompleteAsync(ChatRequest request) {
            // WhenWritingNull leaves out Temperature, MaxTokens and TopP while they are null. The
            // int and bool properties are always written, so ModelId 0 and Stream false are still
            // sent.
            System.Text.Json.JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };
            HttpContent content = new StringContent(System.Text.Json.JsonSerializer.Serialize(request, options), Encoding.UTF8, StringDecoder.nm());
            try
            {
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(endpoint, content);
                // The body is read before the status check so that an error reply's text can be
                // put into the exception message.
                string responseJson = await httpResponseMessage.Content.ReadAsStringAsync();
                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    // The status code is cast to int, so a 404 reply shows as the number 404 in
                    // the message.
                    string message = StringDecoder.nN() + (int)httpResponseMessage.StatusCode + StringDecoder.GetString7() + responseJson;
                    throw new Exception(message);
                }
                // The ?. yields null when the body is the JSON literal null. That case, and a
                // missing or empty choices array, are all rejected by the next check.
                List<ChatChoice> choices = System.Text.Json.JsonSerializer.Deserialize<ChatResponse>(responseJson)?.Choices;
                if (choices == null || choices.Count == 0)
                {
                    throw new Exception(StringDecoder.nn());
                }
                // Only the first choice is used; any further choices are ignored.
                ChatChoice choice = choices[0];
                // The ?. on choice covers a null element inside the choices array.
                if (choice?.Message == null)
                {
                    throw new Exception(StringDecoder.nO());
                }
                string reply = choice.Message.Content;
                // Both a null and an empty content string count as no reply.
                if (string.IsNullOrEmpty(reply))
                {
                    throw new Exception(StringDecoder.no());
                }
                return reply;
            }
            catch (Exception innerException)
            {
                throw new Exception(StringDecoder.nP() + innerException.Message, innerException);
            }
        }

        /// <summary>
        /// A single client is reused for every call until Dispose, and calls made after Dispose
        /// fail.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// The endpoint is read once per instance and never changes.
        /// </summary>
        private readonly string endpoint = StringDecoder.JS();

        internal ChatClient() {
            // SecurityProtocol is a process-wide setting. Assigning it replaces the set of allowed
            // protocols for every connection in the process, not just this client's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            httpClient = new HttpClient();
        }

        public void Dispose() { httpClient?.Dispose(); }
    }

    /// <summary>
    /// Defines the request body's JSON shape; each property is written under the snake_case key in
    /// its attribute.
    /// </summary>
    internal class ChatRequest
    {
        [JsonPropertyName("model_id")]
        public int ModelId
        {
            get
            {
                return modelId;
            }
            set
            {
                modelId = value;
            }
        }

        [JsonPropertyName("instruction_type")]
        public int InstructionType
        {
            get
            {
                return instructionType;
            }
            set
            {
                instructionType = value;
            }
        }

        [JsonPropertyName("user_skill_level")]
        public int UserSkillLevel
        {
            get
            {
                return userSkillLevel;
            }
            set
            {
                userSkillLevel = value;
            }
        }

        [JsonPropertyName("verdict_type")]
        public int VerdictType
        {
            get
            {
                return verdictType;
            }
            set
            {
                verdictType = value;
            }
        }

        [JsonPropertyName("file_path")]
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }

        [JsonPropertyName("extension")]
        public string Extension
        {
            get
            {
                return extension;
            }
            set
            {
                extension = value;
            }
        }

        [JsonPropertyName("messages")]
        public List<ChatMessage> Messages
        {
            get
            {
                return messages;
            }
            set
            {
                messages = value;
            }
        }

        /// <summary>
        /// Temperature, MaxTokens and TopP are optional and are omitted from the JSON when left
        /// null.
        /// </summary>
        [JsonPropertyName("temperature")]
        public double? Temperature
        {
            get
            {
                return temperature;
            }
            set
            {
                temperature = value;
            }
        }

        [JsonPropertyName("max_tokens")]
        public int? MaxTokens
        {
            get
            {
                return maxTokens;
            }
            set
            {
                maxTokens = value;
            }
        }

        [JsonPropertyName("top_p")]
        public double? TopP
        {
            get
            {
                return topP;
            }
            set
            {
                topP = value;
            }
        }

        /// <summary>
        /// CompleteAsync reads the whole body as one JSON document, so it depends on this staying
        /// false.
        /// </summary>
        [JsonPropertyName("stream")]
        public bool Stream
        {
            get
            {
                return stream;
            }
            set
            {
                stream = value;
            }
        }

        private int modelId;

        private int instructionType;

        private int userSkillLevel;

        private int verdictType;

        private string filePath;

        private string extension;

        /// <summary>
        /// Starts as an empty list, so it serializes as [] unless a caller sets it to null, in
        /// which case the key is omitted.
        /// </summary>
        private List<ChatMessage> messages = new List<ChatMessage>();

        private double? temperature;

        private int? maxTokens;

        private double? topP;

        private bool stream;
    }

    /// <summary>
    /// The same message shape is used for outgoing messages and for the reply inside ChatChoice.
    /// </summary>
    internal class ChatMessage
    {
        [JsonPropertyName("role")]
        public string Role
        {
            get
            {
                return role;
            }
            set
            {
                role = value;
            }
        }

        [JsonPropertyName("content")]
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        private string role;

        private string content;
    }

    /// <summary>
    /// Only the choices key is bound; other keys in the reply are ignored during deserialization.
    /// </summary>
    internal class ChatResponse
    {
        [JsonPropertyName("choices")]
        public List<ChatChoice> Choices
        {
            get
            {
                return choices;
            }
            set
            {
                choices = value;
            }
        }

        private List<ChatChoice> choices;
    }

    /// <summary>
    /// CompleteAsync reads Message from the first choice only.
    /// </summary>
    internal class ChatChoice
    {
        [JsonPropertyName("message")]
        public ChatMessage Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }

        private ChatMessage message;
    }
}
