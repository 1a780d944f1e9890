// Runs the example site through example/start and uses it in headless Chromium.
const { test, before, after } = require('node:test');
const assert = require('node:assert');
const { execFileSync } = require('node:child_process');
const { chromium } = require('playwright-core');

let pids = [], base, browser;

before(async () => {
  const out = execFileSync('example/start', { env: { ...process.env, PORT: process.env.PORT || '8090' }, encoding: 'utf8' });
  pids = out.match(/pids: (\d+) (\d+)/).slice(1).map(Number);
  base = out.match(/http:\S+/)[0];
  for (let i = 0; i < 60 && !(await fetch(base).then(r => r.ok, () => false)); i++) await new Promise(r => setTimeout(r, 1000));
  browser = await chromium.launch({ executablePath: '/usr/bin/chromium', args: ['--no-sandbox', '--disable-gpu',
    '--disable-quic', '--no-first-run', '--disable-background-networking', '--disable-component-update', '--disable-sync'] });
});

after(async () => {
  if (browser) await browser.close();
  pids.forEach(pid => process.kill(pid));
});

// A fresh session: its page, the rows the handler was asked for, and the script errors it threw.
async function open() {
  const page = await (await browser.newContext()).newPage();
  page.asks = [];
  page.errors = [];
  page.on('request', r => r.url().includes('Cultures.ashx') && page.asks.push(new URL(r.url()).searchParams));
  page.on('pageerror', e => page.errors.push(e.message));
  await page.goto(base);
  return page;
}

const rows = (page, id) => page.locator(`#${id}_list .row`);
const rowTexts = (page, id) => rows(page, id).allTextContents();

test('each combo renders its parts and the page includes its resources once', async () => {
  const page = await open();
  const combos = await page.$$eval('.Arainwebcombo', divs => divs.map(d => {
    const [hidden, box, img, list] = ['input[type=hidden]', 'input[type=text]', 'img', '.divDropDown'].map(s => d.querySelector(s));
    return { z: d.style.zIndex, hidden: hidden.name, readOnly: box.readOnly, box: box.style.width, img: img.className,
      list: [list.style.width, list.style.height, list.style.display, list.style.zIndex] };
  }));
  assert.deepStrictEqual(combos, [
    { z: '999', hidden: 'Culture', readOnly: true, box: '190px', img: 'imgDropDown', list: ['194px', '150px', 'none', '998'] },
    { z: '997', hidden: 'English', readOnly: true, box: '240px', img: 'imgDropDown', list: ['244px', '100px', 'none', '996'] },
    { z: '995', hidden: 'Free', readOnly: false, box: '190px', img: 'imgDropDown', list: ['194px', '150px', 'none', '994'] },
  ]);
  // A second visit in the same session gets the same z-index values.
  await page.reload();
  assert.deepStrictEqual(await page.$$eval('.divDropDown', lists => lists.map(l => l.style.zIndex)), ['998', '996', '994']);
  assert.strictEqual(await page.locator('head link#ArainwebcomboCss').count(), 1);
  assert.strictEqual(await page.locator('head style').count(), 1);
  assert.strictEqual(await page.locator('script[src]').count(), 2);
  const html = (await page.content()).replace(/&amp;/g, '&');
  const urls = [...new Set(html.match(/\/WebResource\.axd\?[^"')]+/g))];
  assert.strictEqual(urls.length, 6);
  const types = [];
  for (const url of urls) {
    const answer = await page.request.get(new URL(url, base).href);
    assert.strictEqual(answer.status(), 200);
    types.push(answer.headers()['content-type']);
  }
  assert.deepStrictEqual(types.sort(), ['application/javascript', 'application/javascript', 'image/gif', 'image/gif', 'image/gif', 'text/css']);
});

test('the drop-down pages rows from the handler and a choice fills the combo', async () => {
  const page = await open();
  await page.click('[onclick*="Culture_list"]');
  await rows(page, 'Culture').nth(9).waitFor();
  const all = await (await fetch(new URL('Cultures.ashx?q=an&start=0&size=20', base))).json();
  assert.deepStrictEqual(await rowTexts(page, 'Culture'), all.slice(0, 10).map(r => r.EnglishName));
  await page.$eval('#Culture_list', l => { l.scrollTop = l.scrollHeight; });
  await rows(page, 'Culture').nth(19).waitFor();
  assert.deepStrictEqual(await rowTexts(page, 'Culture'), all.map(r => r.EnglishName));
  assert.deepStrictEqual(page.asks.map(a => [a.get('q'), a.get('start'), a.get('size')]), [['an', '0', '10'], ['an', '10', '10']]);
  await rows(page, 'Culture').nth(2).click();
  assert.strictEqual(await page.inputValue('#Culture_tb'), all[2].EnglishName);
  assert.strictEqual(await page.inputValue('#Culture_hf'), all[2].Name);
  assert.ok(await page.isHidden('#Culture_list'));

  // Opening another combo closes this one; a list of fewer than RowRange rows asks for no more.
  await page.click('[onclick*="Culture_list"]');
  await page.click('[onclick*="English_list"]');
  await rows(page, 'English').first().waitFor();
  assert.ok(await page.isHidden('#Culture_list'));
  await page.$eval('#English_list', l => { l.scrollTop = l.scrollHeight; });
  await page.waitForTimeout(500);
  assert.strictEqual(page.asks.length, 3);
  // RealtimeUpdate asks the handler again at each opening.
  await page.click('[onclick*="English_list"]');
  await page.click('[onclick*="English_list"]');
  await rows(page, 'English').first().waitFor();
  assert.deepStrictEqual(page.asks.slice(2).map(a => a.get('q') + a.get('start')), ['English0', 'English0']);
  assert.deepStrictEqual(page.errors, []);
});

test('a combo without DataValueField still opens and fills its text box', async () => {
  const page = await open();
  await page.click('[onclick*="Free_list"]');
  const first = rows(page, 'Free').first();
  const text = await first.textContent();
  await first.click();
  assert.strictEqual(await page.inputValue('#Free_tb'), text);
  assert.strictEqual(await page.inputValue('#Free_hf'), '');
  assert.deepStrictEqual(page.errors, []);
});

test('a choice and typed text come back on postback and raise ValueChanged once', async () => {
  const page = await open();
  await page.click('[onclick*="Culture_list"]');
  await rows(page, 'Culture').nth(4).click();
  const [text, value] = [await page.inputValue('#Culture_tb'), await page.inputValue('#Culture_hf')];
  await page.fill('#Free_tb', 'typed by hand');
  await Promise.all([page.waitForNavigation(), page.click('#Submit')]);
  assert.strictEqual(await page.textContent('#Changed'), `Culture changed: ${value} / ${text} `);
  assert.deepStrictEqual([await page.inputValue('#Culture_tb'), await page.inputValue('#Culture_hf')], [text, value]);
  assert.strictEqual(await page.inputValue('#Free_tb'), 'typed by hand');
  await Promise.all([page.waitForNavigation(), page.click('#Submit')]);
  assert.strictEqual(await page.textContent('#Changed'), '');
  assert.strictEqual(await page.inputValue('#Culture_hf'), value);
});

test('with AutoPostBack a choice posts the page back at once', async () => {
  const page = await open();
  await page.click('[onclick*="English_list"]');
  const row = rows(page, 'English').nth(1);
  const text = await row.textContent();
  await Promise.all([page.waitForNavigation(), row.click()]);
  const label = await page.textContent('#Changed');
  assert.ok(label.startsWith('English changed: ') && label.endsWith(` / ${text} `), label);
  assert.deepStrictEqual(page.errors, []);
});
