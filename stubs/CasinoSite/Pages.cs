/*
 * The HTML and plain JavaScript of CasinoSite's pages: the site page with the two popup links, the
 * Evolution-style table page and the game inside its iframe, and the Pragmatic-style lobby and
 * game pages. Only the elements and sockets the table readers use are here.
 */
static class Pages
{
    /// <summary>
    /// Unlike a real casino operator's site, this page needs no login and holds no account: its two
    /// links open the provider pages at once. None of the pages below carries a live video stream,
    /// so a game page shows only its table id, phase text, balance, chips and bet spots.
    /// </summary>
    public const string Site = """
        <!doctype html>
        <html lang="ko">
        <head><meta charset="utf-8"><title>라이브 카지노</title></head>
        <body>
          <h1>라이브 카지노</h1>
          <p><a id="evolution" href="/evo/" target="_blank">에볼루션 스피드 바카라</a></p>
          <p><a id="pragmatic" href="/pp/lobby" target="_blank">프라그마틱 플레이 로비</a></p>
        </body>
        </html>
        """;

    // Provider 1 top document: the author tag and exactly one iframe (%TABLE% = first table id).
    public const string EvoTop = """
        <!doctype html>
        <html lang="ko">
        <head>
          <meta charset="utf-8">
          <meta name="author" content="Evolution Gaming">
          <title>Evolution</title>
          <style>html, body, iframe { margin: 0; width: 100%; height: 100%; border: 0; }</style>
        </head>
        <body><iframe src="/evo/game?table=%TABLE%"></iframe></body>
        </html>
        """;

    // Provider 1 game (inside the iframe): chips, bet spots, lobby panel, lobby and game sockets.
    public const string EvoGame = """
        <!doctype html>
        <html lang="ko">
        <head>
          <meta charset="utf-8">
          <title>Speed Baccarat</title>
          <style>
            body { font-family: sans-serif; }
            [data-role="chip"], [data-betspot-destination], .tile { display: inline-block; border: 1px solid #888; padding: 8px; margin: 4px; cursor: pointer; }
            [data-role="chip"].selected { background: #fd0; }
          </style>
        </head>
        <body>
          <header>
            <span id="table"></span> | <span id="phase"></span> | 잔액 <span id="balance"></span>
            <button data-role="games-button">로비</button>
            <button data-role="close-button">닫기</button>
          </header>
          <div id="lobby" hidden>
            <button id="category-navigator-baccarat">바카라</button>
            <div class="customScroll-list" id="tiles" hidden></div>
          </div>
          <div data-role="chip-stack">
            <div data-role="chip" data-value="1000" class="selected">1K</div>
            <div data-role="chip" data-value="2000">2K</div>
            <div data-role="chip" data-value="5000">5K</div>
            <div data-role="chip" data-value="25000">25K</div>
            <div data-role="chip" data-value="100000">100K</div>
            <div data-role="chip" data-value="500000">500K</div>
          </div>
          <div>
            <div data-betspot-destination="Player">플레이어</div>
            <div data-betspot-destination="Banker">뱅커</div>
            <div data-betspot-destination="Tie">타이</div>
            <div data-betspot-destination="PlayerPair">플레이어 페어</div>
            <div data-betspot-destination="BankerPair">뱅커 페어</div>
          </div>
          <script>
            const base = 'ws://' + location.host + '/public/';
            let chip = 1000;
            let game = null;

            function $(selector) { return document.querySelector(selector); }

            function openGame(tableId) {
              if (game) { game.onmessage = null; game.close(); }
              $('#table').textContent = tableId;
              game = new WebSocket(base + 'baccarat/player/game/' + tableId + '/socket?messageFormat=json');
              game.onmessage = function (e) {
                const m = JSON.parse(e.data);
                if (m.type === 'baccarat.gameState') $('#phase').textContent = m.args.betting + ' ' + m.args.dealing;
                if (m.type === 'baccarat.resolved') $('#phase').textContent = m.args.result.winner;
                if (m.type === 'balanceUpdated') $('#balance').textContent = m.args.balance;
                if (m.type === 'baccarat.playerBettingState') $('#balance').textContent = m.args.state.balance;
              };
            }

            const lobby = new WebSocket(base + 'lobby/socket/v2/lobby01?messageFormat=json');
            lobby.onmessage = function (e) {
              const m = JSON.parse(e.data);
              if (m.type !== 'lobby.configs') return;
              $('#tiles').innerHTML = '';
              for (const id in m.args.configs) {
                const tile = document.createElement('div');
                tile.id = id;
                tile.className = 'tile';
                tile.textContent = m.args.configs[id].title;
                tile.onclick = function () { openGame(id); };
                $('#tiles').appendChild(tile);
              }
            };

            $('[data-role="games-button"]').onclick = function () { $('#lobby').hidden = false; };
            $('#category-navigator-baccarat').onclick = function () { $('#tiles').hidden = false; };
            $('[data-role="close-button"]').onclick = function () { $('#lobby').hidden = true; };

            document.querySelectorAll('[data-role="chip"]').forEach(function (el) {
              el.onclick = function () {
                document.querySelectorAll('[data-role="chip"]').forEach(function (c) { c.classList.remove('selected'); });
                el.classList.add('selected');
                chip = Number(el.dataset.value);
              };
            });
            document.querySelectorAll('[data-betspot-destination]').forEach(function (el) {
              el.onclick = function () {
                if (game && game.readyState === WebSocket.OPEN)
                  game.send(JSON.stringify({ type: 'bet', spot: el.dataset.betspotDestination, amount: chip }));
              };
            });

            openGame(new URLSearchParams(location.search).get('table'));
          </script>
        </body>
        </html>
        """;

    // Provider 2 lobby: fetches tables, names and balance, then opens the lobby socket (.../ws).
    public const string PpLobby = """
        <!doctype html>
        <html lang="ko">
        <head>
          <meta charset="utf-8">
          <title>Pragmatic Play | Lobby</title>
          <style>
            body { font-family: sans-serif; }
            .tile { display: inline-block; border: 1px solid #888; padding: 8px; margin: 4px; cursor: pointer; }
          </style>
        </head>
        <body>
          <div id="root">
            <div>
              <div class="NavIconWrapper_navIconWrapper__lobby" style="display: inline-block">&#9776;</div>
              <a data-testid="lobby-category-baccarat" href="#baccarat">바카라</a>
              잔액 <span id="balance"></span>
            </div>
            <div id="tiles"></div>
          </div>
          <script>
            async function load() {
              const [tables, names, balance] = await Promise.all([
                fetch('/pp/api/lobby/tables').then(function (r) { return r.json(); }),
                fetch('/pp/ko/table_name.json').then(function (r) { return r.json(); }),
                fetch('/pp/cgibin/balance.jsp').then(function (r) { return r.text(); }),
              ]);
              document.getElementById('balance').textContent =
                new DOMParser().parseFromString(balance, 'text/xml').querySelector('balance').textContent;
              for (const t of tables.tables) {
                const tile = document.createElement('div');
                tile.id = t.id;
                tile.className = 'tile';
                tile.textContent = names.game[t.title.key];
                tile.onclick = function () { location.href = '/pp/' + t.id + '/baccaratgame/'; };
                document.getElementById('tiles').appendChild(tile);
              }
              // Give the listeners time to read the table list before table info arrives.
              setTimeout(function () {
                const ws = new WebSocket('ws://' + location.host + '/pp/lobby/ws');
                ws.onmessage = function (e) {
                  const info = JSON.parse(e.data);
                  const t = tables.tables.find(function (x) { return x.operatorGameId === info.tableId; });
                  if (t) document.getElementById(t.id).title = info.gameResult.length + ' rounds';
                };
              }, 500);
            }
            load();
          </script>
        </body>
        </html>
        """;

    // Provider 2 game page (address ends baccaratgame/): chips, bet areas, nav icon, XML game socket.
    public const string PpGame = """
        <!doctype html>
        <html lang="ko">
        <head>
          <meta charset="utf-8">
          <title>Pragmatic Play | Speed Baccarat</title>
          <style>
            body { font-family: sans-serif; }
            .chips div, .areas div { display: inline-block; border: 1px solid #888; padding: 8px; margin: 4px; cursor: pointer; }
            .chips div.selected { background: #fd0; }
          </style>
        </head>
        <body>
          <div id="root">
            <div>
              <div class="NavIconWrapper_navIconWrapper__game" style="display: inline-block">&#9776;</div>
              <span id="table"></span> | <span id="phase"></span> | 잔액 <span id="balance"></span>
            </div>
            <div class="chips">
              <div value="1000" class="selected">1K</div>
              <div value="5000">5K</div>
              <div value="10000">10K</div>
              <div value="25000">25K</div>
              <div value="100000">100K</div>
              <div value="500000">500K</div>
            </div>
            <div class="areas">
              <div class="PLAYER_PATH" data-betcode="0">플레이어</div>
              <div class="BANKER_PATH" data-betcode="1">뱅커</div>
              <div class="TIE_PATH" data-betcode="2">타이</div>
              <div class="PLAYER_PAIR_PATH" data-betcode="3">플레이어 페어</div>
              <div class="BANKER_PAIR_PATH" data-betcode="4">뱅커 페어</div>
            </div>
          </div>
          <script>
            const table = location.pathname.split('/')[2];
            let chip = 1000;
            document.getElementById('table').textContent = table;

            function balance() {
              fetch('/pp/cgibin/balance.jsp').then(function (r) { return r.text(); }).then(function (text) {
                document.getElementById('balance').textContent =
                  new DOMParser().parseFromString(text, 'text/xml').querySelector('balance').textContent;
              });
            }

            const ws = new WebSocket('ws://' + location.host + '/pp/game?JSESSIONID=stub-session&tableId=' + table);
            ws.onmessage = function (e) {
              const m = new DOMParser().parseFromString(e.data, 'text/xml').documentElement;
              if (m.nodeName === 'timer') document.getElementById('phase').textContent = m.textContent;
              if (m.nodeName === 'gameresult') document.getElementById('phase').textContent = m.getAttribute('result');
              if (m.nodeName === 'gameresult' || m.nodeName === 'bets') balance();
            };

            document.querySelectorAll('.chips div').forEach(function (el) {
              el.onclick = function () {
                document.querySelectorAll('.chips div').forEach(function (c) { c.classList.remove('selected'); });
                el.classList.add('selected');
                chip = Number(el.getAttribute('value'));
              };
            });
            document.querySelectorAll('.areas div').forEach(function (el) {
              el.onclick = function () {
                if (ws.readyState === WebSocket.OPEN)
                  ws.send('<bet betcode="' + el.dataset.betcode + '" amount="' + chip + '"/>');
              };
            });
            document.querySelector('div[class^="NavIconWrapper_navIconWrapper"]').onclick = function () { location.href = '/pp/lobby'; };
            balance();
          </script>
        </body>
        </html>
        """;
}
