{"single_section_1": {"Content": [
{"Id": "ace", "是否開放": true},
{"Id": "kite", "是否開放": true}
]}}
