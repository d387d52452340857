/*
 * Connects an automated browser page to one live-dealer baccarat lobby, reading its traffic and
 * clicking its controls. HTTP responses fill two static lookups, lobby tables and localized names,
 * and report the wallet balance. Socket frames, as JSON table snapshots or XML round events, are
 * turned into calls to base-class methods for tables, history, timers, cards, results and bet
 * stats. Socket messages are matched through the table lookup, so a message for a table not yet
 * loaded from the lobby response is dropped. Every click resolves its element at one of three
 * iframe depths, chosen from SiteKind() and the page URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Playwright;

namespace Betting
{
	internal class BaccaratScraper : BetModes
	{
		/// <summary>
		/// Keyed by the lobby's operatorGameId, holding the lobby id and the title key. The
		/// dictionary is static, so it is shared by every instance and is never cleared.
		/// </summary>
		private static Dictionary<string, Tuple<string, string>> tables = new Dictionary<string, Tuple<string, string>>();

		/// <summary>
		/// Maps a title key to a localized display name. Like tables, it is shared by all instances
		/// and persists across pages.
		/// </summary>
		private static Dictionary<string, string> gameNames = new Dictionary<string, string>();

		/// <summary>
		/// Returned through GetChipValues. PlaceBetAsync looks for a chip element whose value
		/// attribute is exactly the requested amount.
		/// </summary>
		private readonly List<uint> chipValues = new List<uint>
		{
			1000u, 5000u, 10000u, 25000u, 100000u, 500000u
		};

		/// <summary>
		/// Holds this client's own stakes for the current round. OnGame clears it and PlaceBetAsync
		/// adds to it after a successful click sequence.
		/// </summary>
		private BetTotals betTotals = new BetTotals();

		public override string ProviderName
		{
			get
			{
				return "프라그마틱";
			}
		}

		/// <summary>
		/// Waits up to 10 seconds for the exact lobby title. A null page, a timeout or any other
		/// exception gives false.
		/// </summary>
		public static async Task<bool> IsLobbyOpenAsync(IPage? popup)
		{
			if (popup == null)
			{
				return false;
			}
			try
			{
				await Assertions.Expect(popup).ToHaveTitleAsync("Pragmatic Play | Lobby", new PageAssertionsToHaveTitleOptions
				{
					Timeout = 10000f
				});
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Classifies the page only by the end of its URL, so a URL with a query string or no
		/// trailing slash counts as Unknown.
		/// </summary>
		protected static PageKind DetectPageKind(IPage? page)
		{
			if (page == null)
			{
				return PageKind.Unknown;
			}
			if (page.Url.EndsWith("launcher/"))
			{
				return PageKind.Launcher;
			}
			if (page.Url.EndsWith("baccaratgame/"))
			{
				return PageKind.Game;
			}
			return PageKind.Unknown;
		}

		/// <summary>
		/// The result is the SiteType that SiteKind() later returns, and the click methods use it
		/// to decide how many iframes to pass through.
		/// </summary>
		public static async Task<SiteType> DetectLayoutAsync(IPage page)
		{
			if ((await page.Locator("title").TextContentAsync())?.Contains("Pragmatic Play") ?? false)
			{
				return SiteType.Value1;
			}
			if (await page.Locator("iframe").CountAsync() > 0)
			{
				if ((await page.FrameLocator("iframe").Locator("title").TextContentAsync())?.Contains("Pragmatic Play") ?? false)
				{
					return SiteType.Value2;
				}
			}
			return SiteType.Value0;
		}

		public override bool AttachPage(IPage popup, SiteType site)
		{
			if (!base.AttachPage(popup, site))
			{
				return false;
			}
			// Handler is added only after the base accepts the page, so a rejected page gets no
			// response listener.
			popup.Response += OnResponse;
			return true;
		}

		/// <summary>
		/// Sorts responses by URL substring. The two balance endpoints differ in format, XML for
		/// balance.jsp and JSON for the wallet API, which the isJson flag tells ReportBalance. Every
		/// exception is swallowed, because nothing awaits an async void handler and an escaping
		/// exception could end the process.
		/// </summary>
		private async void OnResponse(object? sender, IResponse response)
		{
			try
			{
				if (response.Url.Contains("api/lobby/tables"))
				{
					LoadTables(new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)
						.GetString(await response.BodyAsync()));
				}
				else if (response.Url.Contains("ko/table_name.json"))
				{
					LoadGameNames(new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)
						.GetString(await response.BodyAsync()));
				}
				else if (response.Url.Contains("cgibin/balance.jsp"))
				{
					ReportBalance(new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)
						.GetString(await response.BodyAsync()), isJson: false);
				}
				else if (response.Url.Contains("api/wallet/balance"))
				{
					ReportBalance(new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)
						.GetString(await response.BodyAsync()), isJson: true);
				}
			}
			catch
			{
			}
		}

		public override async Task<bool> PlaceBetAsync(IPage? popup, int outcome, uint chipValue, int clickCount = 1)
		{
			try
			{
				if (popup == null || popup.IsClosed)
				{
					return false;
				}
				ILocator? locator = null;
				// Chip is picked by exact value, so 25000 becomes div[value='25000'].
				string selector = $"div[value='{chipValue}']";
				// Value1 looks in the top page on a game URL or one iframe down on a launcher URL.
				// Value2 always goes two iframes down. Any other combination leaves the locator
				// null and the method returns false.
				switch (SiteKind())
				{
					case SiteType.Value1:
						switch (DetectPageKind(popup))
						{
							case PageKind.Game:
								locator = popup.Locator(selector);
								break;
							case PageKind.Launcher:
								locator = popup.FrameLocator("iframe").Locator(selector);
								break;
						}
						break;
					case SiteType.Value2:
						locator = popup.FrameLocator("iframe").FrameLocator("iframe").Locator(selector);
						break;
				}
				if (locator == null)
				{
					return false;
				}
				await locator.CountAsync();
				await locator.ClickAsync(new LocatorClickOptions
				{
					Delay = 50f,
					Timeout = 2000f
				});
				await Task.Delay(50);
				List<string> areas = new List<string>();
				// A side-bet code can select several areas (tie, player pair, banker pair), each
				// clicked in turn. Any main bet other than 66 is treated as player.
				if (BetModes.IsSideBet(outcome))
				{
					if (BetModes.IsTie(outcome))
					{
						areas.Add("TIE");
					}
					if (BetModes.IsPlayerPair(outcome))
					{
						areas.Add("PLAYER_PAIR");
					}
					if (BetModes.IsBankerPair(outcome))
					{
						areas.Add("BANKER_PAIR");
					}
				}
				else
				{
					areas.Add((outcome == 66) ? "BANKER" : "PLAYER");
				}
				foreach (string area in areas)
				{
					// Builds a class selector such as .BANKER_PATH for the bet area.
					string areaSelector = "." + area + "_PATH";
					switch (SiteKind())
					{
						case SiteType.Value1:
							switch (DetectPageKind(popup))
							{
								case PageKind.Game:
									locator = popup.Locator(areaSelector);
									break;
								case PageKind.Launcher:
									locator = popup.FrameLocator("iframe").Locator(areaSelector);
									break;
							}
							break;
						case SiteType.Value2:
							locator = popup.FrameLocator("iframe").FrameLocator("iframe").Locator(areaSelector);
							break;
					}
					await locator.CountAsync();
					// ClickCount repeats the click on the area, stacking the chip chosen above
					// clickCount times.
					await locator.ClickAsync(new LocatorClickOptions
					{
						Delay = 100f,
						Timeout = 2000f,
						ClickCount = clickCount
					});
					// A short gap only when more than one area is clicked, so successive areas
					// don't follow each other instantly.
					if (areas.Count > 1)
					{
						await Task.Delay(50);
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			// Reached only if every click succeeded. Only codes 80, 66 and 84 are tallied, each
			// adding chipValue × clickCount, so a 5000 chip clicked 3 times on banker adds 15000.
			switch (outcome)
			{
				case 80:
					betTotals.PlayerBet += (uint)(chipValue * clickCount);
					break;
				case 66:
					betTotals.BankerBet += (uint)(chipValue * clickCount);
					break;
				case 84:
					betTotals.TieBet += (uint)(chipValue * clickCount);
					break;
			}
			return true;
		}

		/// <summary>
		/// Clicks the lobby's baccarat category. Here Value2 goes one iframe down, not the two used
		/// on game pages.
		/// </summary>
		public override async Task<bool> OpenBaccaratAsync(IPage? popup)
		{
			try
			{
				if (popup == null || popup.IsClosed)
				{
					return false;
				}
				ILocator locator;
				switch (SiteKind())
				{
					case SiteType.Value1:
						locator = popup.Locator("a[data-testid='lobby-category-baccarat']");
						break;
					case SiteType.Value2:
						locator = popup.FrameLocator("iframe").Locator("a[data-testid='lobby-category-baccarat']");
						break;
					default:
						return false;
				}
				if (!(await locator.IsEnabledAsync(new LocatorIsEnabledOptions
				{
					Timeout = 10000f
				})))
				{
					return false;
				}
				await locator.ClickAsync(new LocatorClickOptions
				{
					Delay = 10f,
					Timeout = 10000f,
					ClickCount = 1
				});
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Clicks the first navigation icon, found by class prefix.
		/// </summary>
		public override async Task<bool> ClickNavIconAsync(IPage? popup)
		{
			try
			{
				if (popup == null || popup.IsClosed)
				{
					return false;
				}
				ILocator? locator = null;
				string selector = "div[class^='NavIconWrapper_navIconWrapper']";
				switch (SiteKind())
				{
					case SiteType.Value1:
						switch (DetectPageKind(popup))
						{
							case PageKind.Game:
								locator = popup.Locator(selector);
								break;
							case PageKind.Launcher:
								locator = popup.FrameLocator("iframe").Locator(selector);
								break;
						}
						break;
					case SiteType.Value2:
						locator = popup.FrameLocator("iframe").FrameLocator("iframe").Locator(selector);
						break;
				}
				// With no applicable frame layout there is nothing to click, and this counts as
				// success rather than failure.
				if (locator == null)
				{
					return true;
				}
				if (!(await locator.Nth(0).IsEnabledAsync(new LocatorIsEnabledOptions
				{
					Timeout = 10000f
				})))
				{
					return false;
				}
				await locator.Nth(0).ClickAsync(new LocatorClickOptions
				{
					Delay = 10f,
					Timeout = 1000f,
					ClickCount = 1
				});
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Finds the table tile whose id starts with tableId. tableType is not used.
		/// </summary>
		public override async Task<bool> ClickTableAsync(IPage? popup, string tableId, string name, GameType tableType)
		{
			try
			{
				if (popup == null || popup.IsClosed)
				{
					return false;
				}
				ILocator locator;
				string selector = $"div[id^='{tableId}']";
				if (SiteKind() == SiteType.Value1)
				{
					locator = popup.Locator(selector);
				}
				else
				{
					locator = popup.FrameLocator("iframe").Locator(selector);
				}
				// If the tile isn't present yet, the pointer is placed over the list and the wheel
				// scrolls 1000 pixels up to five times, pausing a second each time, so tiles
				// further down can appear.
				if ((await locator.CountAsync()) <= 0)
				{
					string listXPath = "//div[@id='root']/div[2]";
					ILocator list;
					if (SiteKind() == SiteType.Value1)
					{
						list = popup.Locator(listXPath);
					}
					else
					{
						list = popup.FrameLocator("iframe").Locator(listXPath);
					}
					await list.HoverAsync();
					for (int j = 5; j > 0; j--)
					{
						if ((await locator.CountAsync()) > 0)
						{
							break;
						}
						await popup.Mouse.WheelAsync(0f, 1000f);
						await Task.Delay(1000);
					}
				}
				if (!(await locator.IsEnabledAsync(new LocatorIsEnabledOptions
				{
					Timeout = 5000f
				})))
				{
					return false;
				}
				await locator.ClickAsync(new LocatorClickOptions
				{
					Delay = 10f,
					Timeout = 1000f,
					ClickCount = 1
				});
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Any URL ending in /ws counts as the lobby socket, whose JSON frames go to
		/// OnLobbySocketFrame. A URL of exactly "/ws" fails the length test, and id is always empty.
		/// </summary>
		protected override bool TryParseLobbySocketId(string url, out string id)
		{
			id = "";
			if (url.Length > 3)
			{
				if (url.Substring(url.Length - 3) == "/ws")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// JSESSIONID must come directly before tableId, so
		/// "...JSESSIONID=abc&amp;tableId=t7&amp;lang=ko" yields "t7", while the reverse order
		/// doesn't match.
		/// </summary>
		protected override bool TryParseBaccaratSocketId(string url, out string id)
		{
			id = "";
			Match m = Regex.Match(url, "JSESSIONID=[^&]+&tableId=([^&]+)");
			if (m.Success)
			{
				id = m.Groups[1].Value;
			}
			return m.Success;
		}

		/// <summary>
		/// Keeps only baccarat entries with a non-empty operatorGameId, id and title key.
		/// </summary>
		protected void LoadTables(string data)
		{
			try
			{
				using JsonDocument jd = JsonDocument.Parse(data);
				JsonElement tableList = jd.RootElement.GetProperty("tables");
				foreach (JsonElement table in tableList.EnumerateArray())
				{
					if (table.GetProperty("game").GetString() != "baccarat")
					{
						continue;
					}
					string operatorGameId = table.GetProperty("operatorGameId").GetString() ?? "";
					if (operatorGameId != string.Empty)
					{
						string lobbyId = table.GetProperty("id").GetString() ?? "";
						if (lobbyId != string.Empty)
						{
							string titleKey = table.GetProperty("title").GetProperty("key").GetString() ?? "";
							if (titleKey != string.Empty)
							{
								// A code already present, as in a later response, takes the newer entry.
								tables[operatorGameId] = new Tuple<string, string>(lobbyId, titleKey);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies every member of the "game" object as key to name. A key already present takes the
		/// newer name, as in LoadTables.
		/// </summary>
		protected void LoadGameNames(string data)
		{
			try
			{
				using JsonDocument jd = JsonDocument.Parse(data);
				JsonElement game = jd.RootElement.GetProperty("game");
				foreach (JsonProperty jp in game.EnumerateObject())
				{
					gameNames[jp.Name] = jp.Value.GetString() ?? "";
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// -1 marks "not read", so only a parsed non-negative balance is reported.
		/// </summary>
		protected void ReportBalance(string data, bool isJson)
		{
			try
			{
				double balance = -1.0;
				if (isJson)
				{
					using JsonDocument jd = JsonDocument.Parse(data);
					balance = BetModes.ReadNumber(jd.RootElement.GetProperty("balance"));
				}
				else
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(data);
					// The XML form expects a balance child under the root element. A missing node
					// parses an empty string, which throws and reports nothing.
					balance = double.Parse(xmlDoc.DocumentElement?.SelectSingleNode("balance")?.InnerText ?? "");
				}
				if (balance >= 0.0)
				{
					// The cast drops the fraction, so 1234.56 is reported as 1234.
					UpdateBalance((ulong)balance);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Each JSON frame is one table message. Malformed frames are ignored.
		/// </summary>
		protected override void OnLobbySocketFrame(object? sender, IWebSocketFrame frame)
		{
			try
			{
				using JsonDocument jd = JsonDocument.Parse(frame.Text ?? "");
				HandleMessage(jd.RootElement);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Routes by root element name. Names not listed are ignored, and the three bet-state names
		/// share one handler.
		/// </summary>
		protected override void OnBaccaratSocketFrame(object? sender, IWebSocketFrame frame)
		{
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(frame.Text ?? "");
				XmlElement? root = xml.DocumentElement;
				if (root == null)
				{
					return;
				}
				switch (root.Name)
				{
					case "subscribe":
						OnSubscribe(root);
						break;
					case "game":
						OnGame(root);
						break;
					case "timer":
						OnTimer(root);
						break;
					case "betstats":
						OnBetStats(root);
						break;
					case "statistic":
						OnStatistic(root);
						break;
					case "card":
						OnCard(root);
						break;
					case "gameresult":
						OnGameResult(root);
						break;
					case "command":
						OnCommand(root);
						break;
					case "bets":
						OnBets(root);
						break;
					case "betsopen":
					case "betsclosed":
					case "startDealing":
						OnBetStatus(root);
						break;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A message with tableType is a full table snapshot. Otherwise it is an update that only
		/// counts if its tableId is in the lobby lookup.
		/// </summary>
		private void HandleMessage(JsonElement message)
		{
			if (message.TryGetProperty("tableType", out _))
			{
				HandleTableInfo(message);
				return;
			}
			string tableId = message.GetProperty("tableId").GetString() ?? "";
			if (tableId == string.Empty || !TryGetTableCode(tableId, out var tableCode))
			{
				return;
			}
			// Results arrive as an array and are stored with the flag true. The flag false is used
			// for snapshot and cleared histories.
			if (message.TryGetProperty("gameResult", out JsonElement gameResult))
			{
				SetHistory(tableCode, ParseGameResults(gameResult), true);
			}
			// statistics holds JSON encoded as a string, so it is parsed a second time. Only an
			// empty array has an effect, clearing the history.
			if (!message.TryGetProperty("statistics", out JsonElement statistics))
			{
				return;
			}
			using JsonDocument jd = JsonDocument.Parse(statistics.GetString() ?? "");
			if (jd.RootElement.GetArrayLength() == 0)
			{
				SetHistory(tableCode, "", false);
			}
		}

		/// <summary>
		/// Registers only tables with type BACCARAT, subtype speedbaccarat and no tableVariant,
		/// whose name does not contain "Korean" in any case.
		/// </summary>
		private void HandleTableInfo(JsonElement message)
		{
			if (message.GetProperty("tableType").GetString() == "BACCARAT")
			{
				if (message.GetProperty("tableSubtype").GetString() == "speedbaccarat")
				{
					if (message.TryGetProperty("tableVariant", out _))
					{
						return;
					}
					string title = message.GetProperty("tableName").GetString() ?? "";
					if (title == string.Empty || title.Contains("Korean", StringComparison.OrdinalIgnoreCase))
					{
						return;
					}
					string tableId = message.GetProperty("tableId").GetString() ?? "";
					if (tableId == string.Empty || !TryGetTableCode(tableId, out var tableCode))
					{
						return;
					}
					// Falls back to the socket's tableName when no localized name was loaded.
					if (!TryGetGameName(tableId, out var gameName))
					{
						gameName = title;
					}
					bool isOpen = message.GetProperty("tableOpen").GetBoolean();
					JsonElement tableLimits = message.GetProperty("tableLimits");
					double minBet = BetModes.ReadNumber(tableLimits.GetProperty("minBet"));
					double maxBet = BetModes.ReadNumber(tableLimits.GetProperty("maxBet"));
					string history = ParseGameResults(message.GetProperty("gameResult"));
					// Every table is registered with GameType.Value1 and the limits truncated to
					// whole units.
					RegisterTable(tableCode, "", gameName, GameType.Value1, (uint)minBet, (uint)maxBet, false, isOpen, 0);
					// Empty results, including the 20-or-more case from ParseGameResults, fall
					// back to the road encoded in statistics.
					if (history == string.Empty)
					{
						history = ParseRoad(message.GetProperty("statistics").GetString() ?? "");
					}
					SetHistory(tableCode, history, false);
					UpdateTableStatus(tableCode, isOpen ? TableStatus.Value1 : TableStatus.Value2, "");
				}
			}
		}

		/// <summary>
		/// Looks up by the key used in LoadTables (operatorGameId) and returns Item1, the lobby id.
		/// </summary>
		private bool TryGetTableCode(string tableId, out string tableCode)
		{
			tableCode = "";
			if (!tables.TryGetValue(tableId, out var entry))
			{
				return false;
			}
			tableCode = entry.Item1;
			return true;
		}

		/// <summary>
		/// A two-step lookup: the table entry's title key (Item2), then that key in gameNames. A
		/// miss at either step returns false.
		/// </summary>
		private bool TryGetGameName(string tableId, out string name)
		{
			name = "";
			if (!tables.TryGetValue(tableId, out var entry))
			{
				return false;
			}
			string item = entry.Item2;
			if (gameNames.TryGetValue(item, out var gameName))
			{
				name = gameName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns an empty string for 20 or more entries, which sends HandleTableInfo to ParseRoad
		/// instead.
		/// </summary>
		private static string ParseGameResults(JsonElement results)
		{
			string history = "";
			if (results.GetArrayLength() >= 20)
			{
				return history;
			}
			foreach (JsonElement entry in results.EnumerateArray())
			{
				// Maps each winner to one letter, such as BANKER_WIN, TIE, PLAYER_WIN → "BTP",
				// with X for unknown values. Reading stops at the first empty winner.
				string winner = entry.GetProperty("winner").GetString() ?? "";
				if (winner != string.Empty)
				{
					switch (winner)
					{
						case "PLAYER_WIN":
							history += "P";
							break;
						case "BANKER_WIN":
							history += "B";
							break;
						case "TIE":
							history += "T";
							break;
						default:
							history += "X";
							break;
					}
					continue;
				}
				break;
			}
			return history;
		}

		/// <summary>
		/// Rebuilds a result sequence from rows of up to six cells. A cell is three characters: P
		/// or B, then a character whose third position gives the tie count.
		/// </summary>
		private static string ParseRoad(string data)
		{
			List<string[]> rows = new List<string[]>();
			// The string arrives with escaped quotes, which are unescaped before parsing.
			using (JsonDocument jd = JsonDocument.Parse(data.Replace("\\\"", "\"")))
			{
				foreach (JsonElement outer in jd.RootElement.EnumerateArray())
				{
					string[] cells = new string[6] { "", "", "", "", "", "" };
					int k = 0;
					foreach (JsonElement inner in outer.EnumerateArray())
					{
						cells[k++] = inner.GetString() ?? "";
						if (k >= 6)
						{
							break;
						}
					}
					rows.Add(cells);
				}
			}
			string history = "";
			string sides = "PB";
			// Appends the cell's letter plus one T per tie, so "B02" adds "BTT". A non-digit third
			// character adds no T.
			Action<string> appendCell = delegate(string cell)
			{
				history += cell[0].ToString();
				int ties = (int)char.GetNumericValue(cell[2]);
				if (ties > 0)
				{
					history += new string('T', ties);
				}
			};
			for (int i = 0; i < rows.Count; i++)
			{
				string[] row = rows[i];
				for (int j = 0; j < 6; j++)
				{
					// Each row is read top-down and stops at the first cell that isn't a valid P/B
					// cell.
					if (row[j].Length != 3 || !sides.Contains(row[j][0]))
					{
						break;
					}
					// When the letter changes down a row, the same-letter cells at the previous
					// position in the following rows are appended as a continuation. For example,
					// rows ["B00","B01","P00"…] and ["P00","B00"…] give "BB T" then "B" then "P",
					// which is "BBTBP".
					if (j > 0 && row[0][0] != row[j][0])
					{
						for (int k = i + 1; k < rows.Count; k++)
						{
							string[] nextRow = rows[k];
							if (nextRow[j - 1].Length != 3 || !sides.Contains(nextRow[j - 1][0])
								|| row[0][0] != nextRow[j - 1][0])
							{
								break;
							}
							appendCell(nextRow[j - 1]);
						}
						break;
					}
					appendCell(row[j]);
				}
			}
			return history;
		}

		private void OnSubscribe(XmlElement child)
		{
		}

		/// <summary>
		/// A new round begins here, so this client's bet totals are cleared before the base is
		/// told. The table comes from the table attribute, and the element text is passed as the
		/// third argument.
		/// </summary>
		private void OnGame(XmlElement child)
		{
			string? id = child.Attributes["id"]?.Value;
			string gameNo = child.InnerText;
			string? tableId = child.Attributes["table"]?.Value;
			betTotals.Reset();
			StartRound(tableId ?? "", id ?? "", gameNo);
		}

		/// <summary>
		/// A positive countdown sets Value5 and zero sets Value6. Seconds become milliseconds, so
		/// 15 is passed as 15000. Text that isn't a whole number is ignored.
		/// </summary>
		private void OnTimer(XmlElement child)
		{
			string? id = child.Attributes["id"]?.Value;
			string? tableId = child.Attributes["table"]?.Value;
			if (!uint.TryParse(child.InnerText, out var time))
			{
				return;
			}
			UpdateRoundStatus(tableId ?? "", (time > 0) ? RoundState.Value5 : RoundState.Value6, id ?? "", "",
				time * 1000);
		}

		/// <summary>
		/// Fills Readings 0–2 from the player, banker and tie nodes: total, count, and percentage
		/// truncated to a whole number.
		/// </summary>
		private void OnBetStats(XmlElement child)
		{
			string? tableId = child.Attributes["table"]?.Value;
			try
			{
				Snapshot stats = new Snapshot();
				string[] sides = new string[3] { "player", "banker", "tie" };
				for (int i = 0; i < sides.Length; i++)
				{
					XmlNode? node = child.SelectSingleNode(sides[i]);
					if (node != null)
					{
						stats.Readings[i].Value = double.Parse(node.Attributes?["total"]?.Value ?? "");
						stats.Readings[i].Lower = uint.Parse(node.Attributes?["count"]?.Value ?? "");
						stats.Readings[i].Upper = (uint)float.Parse(node.Attributes?["percentage"]?.Value ?? "");
					}
				}
				// A missing totalBets node parses an empty string, which throws and skips the
				// whole update.
				stats.Low = uint.Parse(child.SelectSingleNode("totalBets")?.Attributes?["count"]?.Value ?? "");
				UpdateBetStats(tableId ?? "", "", stats);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Flattens the bead plate column by column, at most six cells each, into one result
		/// string.
		/// </summary>
		private void OnStatistic(XmlElement child)
		{
			try
			{
				string? tableId = child.Attributes["table"]?.Value;
				using JsonDocument jd = JsonDocument.Parse(child.InnerText);
				JsonElement beadPlate = jd.RootElement.GetProperty("beadPlate");
				string history = "";
				foreach (JsonElement column in beadPlate.EnumerateArray())
				{
					for (int x = 0; x < 6 && x < column.GetArrayLength(); x++)
					{
						string? cell = column[x].GetString();
						if (cell?.Length > 0)
						{
							switch (cell[0])
							{
								// '-' cells and empty cells are skipped. G becomes T, R becomes B
								// and B becomes P, and any other first letter becomes X.
								case '-':
									continue;
								case 'G':
									history += "T";
									continue;
								case 'R':
									history += "B";
									continue;
								case 'B':
									history += "P";
									continue;
							}
							history += "X";
						}
					}
				}
				UpdateBeadPlate(tableId ?? "", history);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// An unparsable card code is still added, as 0. Any place other than "player" counts as
		/// the other side.
		/// </summary>
		private void OnCard(XmlElement child)
		{
			try
			{
				string? tableId = child.Attributes["table"]?.Value;
				string? place = child.Attributes["place"]?.Value;
				int card = ParseCard(child.Attributes["sc"]?.Value ?? "");
				AddCard(tableId ?? "", "", place != "player", (uint)card);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Maps a rank character (1–9, 0 for ten, J, Q, K) and a suit character (S, H, C, D → 0–3)
		/// to suit × 13 + rank, from 1 to 52. For example, "QH" gives 1 × 13 + 12 = 25. A code that
		/// is too short or has an unknown character gives 0.
		/// </summary>
		private static int ParseCard(string code)
		{
			if (code.Length < 2)
			{
				return 0;
			}
			int suit;
			switch (code[1])
			{
				case 'S':
					suit = 0;
					break;
				case 'H':
					suit = 1;
					break;
				case 'C':
					suit = 2;
					break;
				case 'D':
					suit = 3;
					break;
				default:
					return 0;
			}
			int rank;
			if (code[0] >= '1' && code[0] <= '9')
			{
				rank = code[0] - '0';
			}
			else
			{
				switch (code[0])
				{
					case '0':
						rank = 10;
						break;
					case 'J':
						rank = 11;
						break;
					case 'Q':
						rank = 12;
						break;
					case 'K':
						rank = 13;
						break;
					default:
						return 0;
				}
			}
			return suit * 13 + rank;
		}

		/// <summary>
		/// The winner is coded as 80, 66 or 84, the same codes PlaceBetAsync tallies, or 0 if the
		/// result is unknown.
		/// </summary>
		private void OnGameResult(XmlElement child)
		{
			try
			{
				string? tableId = child.Attributes["table"]?.Value;
				string? id = child.Attributes["id"]?.Value;
				string? timestamp = child.Attributes["time"]?.Value;
				uint result = 0u;
				switch (child.Attributes["result"]?.Value)
				{
					case "player":
						result = 80u;
						break;
					case "banker":
						result = 66u;
						break;
					case "tie":
						result = 84u;
						break;
				}
				// Pair outcomes are OR-ed in above the winner, so banker with a player pair is 66
				// | 0x10000 = 65602.
				if (child.Attributes["player_pair"]?.Value == "true")
				{
					result |= Session.PlayerPairBit;
				}
				if (child.Attributes["banker_pair"]?.Value == "true")
				{
					result |= Session.BankerPairBit;
				}
				SetRoundResult(tableId ?? "", id ?? "", timestamp ?? "", result);
			}
			catch
			{
			}
		}

		private void OnCommand(XmlElement child)
		{
		}

		/// <summary>
		/// Amounts are indexed by betcode 0–5, and other codes are ignored. A repeated code
		/// overwrites its slot but is added to the total again. One bad number aborts the whole
		/// update.
		/// </summary>
		private void OnBets(XmlElement child)
		{
			try
			{
				string? tableId = child.Attributes["table"]?.Value;
				ulong[] betAmounts = new ulong[6];
				ulong totalAmount = 0uL;
				XmlNodeList? nodes = child.SelectNodes("bet");
				for (int i = 0; i < (nodes?.Count ?? 0); i++)
				{
					XmlNode? node = nodes![i];
					int betCode = int.Parse(node?.Attributes?["betcode"]?.Value ?? "");
					ulong amount = ulong.Parse(node?.Attributes?["amount"]?.Value ?? "");
					if (betCode >= 0 && betCode < 6)
					{
						betAmounts[betCode] = amount;
						totalAmount += amount;
					}
				}
				UpdateBets(tableId ?? "", "", 0u, betAmounts, totalAmount);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Maps the element name to a round status (Value5 for open, Value6 for closed, Value8 for
		/// dealing) with no timer value.
		/// </summary>
		private void OnBetStatus(XmlElement child)
		{
			try
			{
				string? tableId = child.Attributes["table"]?.Value;
				RoundState status = RoundState.Value0;
				switch (child.Name)
				{
					case "betsopen":
						status = RoundState.Value5;
						break;
					case "betsclosed":
						status = RoundState.Value6;
						break;
					case "startDealing":
						status = RoundState.Value8;
						break;
					default:
						return;
				}
				UpdateRoundStatus(tableId ?? "", status, "", "", 0u);
			}
			catch
			{
			}
		}

		protected override List<uint> GetChipValues
		{
			get
			{
				return chipValues;
			}
		}

		/// <summary>
		/// A struct held in a mutable field, so its methods change the field itself. The six array
		/// slots follow the property order below.
		/// </summary>
		private struct BetTotals
		{
			public ulong[] Totals;

			/// <summary>
			/// Only instances made with new get the array. A default(BetTotals) has a null Totals.
			/// </summary>
			public BetTotals()
			{
				Totals = new ulong[6];
			}

			public void Reset()
			{
				Array.Fill(Totals, 0ul);
			}

			public ulong PlayerBet
			{
				get { return Totals[0]; }
				set { Totals[0] = value; }
			}

			public ulong BankerBet
			{
				get { return Totals[1]; }
				set { Totals[1] = value; }
			}

			public ulong TieBet
			{
				get { return Totals[2]; }
				set { Totals[2] = value; }
			}

			public ulong PlayerPairBet
			{
				get { return Totals[3]; }
				set { Totals[3] = value; }
			}

			public ulong BankerPairBet
			{
				get { return Totals[4]; }
				set { Totals[4] = value; }
			}

			public ulong OtherBet
			{
				get { return Totals[5]; }
				set { Totals[5] = value; }
			}

			/// <summary>
			/// Sums all six slots without an overflow check.
			/// </summary>
			public ulong Total
			{
				get
				{
					ulong sum = 0ul;
					for (int i = 0; i < 6; i++)
					{
						sum += Totals[i];
					}
					return sum;
				}
			}
		}

		protected enum PageKind
		{
			Unknown = 0,
			Game = 1,
			Launcher = 2
		}
	}
}
