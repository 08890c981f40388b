// Stand-in: セカイブラウザ同梱の拡張機能 sbauth の代わり。
// プロキシの認証要求に，セカイブラウザ (Util.UpdateProxyAuth) がこのフォルダーに書く
// ProxyAuth.txt (1 行目ユーザー名，2 行目パスワード) で答える。ほかの認証要求には手を出さない。
const answered = new Set();

chrome.webRequest.onAuthRequired.addListener((details, callback) => {
  // 同じ要求への二度目は認証情報の誤り: 繰り返さずブラウザーに任せる
  if (!details.isProxy || answered.has(details.requestId)) {
    callback({});
    return;
  }
  answered.add(details.requestId);
  fetch(chrome.runtime.getURL("ProxyAuth.txt"), { cache: "no-store" })
    .then((response) => response.text())
    .then((text) => {
      const lines = text.split(/\r?\n/);
      callback({ authCredentials: { username: lines[0], password: lines[1] || "" } });
    })
    .catch(() => callback({}));
}, { urls: ["<all_urls>"] }, ["asyncBlocking"]);
